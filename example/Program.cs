// The host's start: plays Unity's part for the game's scripts (see README.md).
using System;

public static class ExampleProgram
{
    public static void Main(string[] args)
    {
        string data = "./save";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                data = args[i + 1];
            }
        }
        Host.Start(data);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Run(line))
            {
                return;
            }
        }
        Host.Run("quit");
    }
}
