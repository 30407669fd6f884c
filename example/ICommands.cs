namespace Example
{
    /// <summary>The commands of one adapter kind, run by Program on the main thread.</summary>
    internal interface ICommands
    {
        /// <summary>Runs one command; false when the command is not known.</summary>
        bool Run(string command, string[] args);

        /// <summary>One line per command: "name args - what it does".</summary>
        string Help { get; }
    }
}
