namespace EAControllerDomain
{
    /// <summary>
    /// Gives the program's start its switches.
    /// </summary>
    public interface ISettingsParser
    {
        string GetArgValue(string arg);

        bool Exists(string arg);
    }
}
