namespace The_Trench
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        static void Main(string[] args)
        {
            using (Trench game = new Trench())
            {
                game.Run();
            }
        }
    }
}
