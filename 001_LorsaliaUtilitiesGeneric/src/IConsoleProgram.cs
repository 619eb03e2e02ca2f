using System;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>A console program run by ConsoleProgramUtils.Main and CommandLoop.</summary>
    public interface IConsoleProgram
    {
        void DoMain(string[] args);
        string Prompt { get; set; }
        TranslationDatabase Translations { get; }
        bool CustomErrorHandler(Exception ex);
        bool IncludeStackTrace(Exception ex);
        bool AllDone { get; }
    }
}
