namespace JJXbox360Game
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (JJXBox360Game game = new JJXBox360Game())
            {
                game.Run();
            }
        }
    }
#endif
}
