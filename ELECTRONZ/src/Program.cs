namespace ELECTRONZ
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the game on exit also releases every component registered with it.
            using (ElectronZ game = new ElectronZ())
            {
                game.Run();
            }
        }
    }
}
