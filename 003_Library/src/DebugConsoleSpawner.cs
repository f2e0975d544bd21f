using System;

/// <summary>Decides whether the in-game debug console is shown (and full logging kept): the DEBUG_CONSOLE setting is "1".</summary>
public static class DebugConsoleSpawner
{
    public static bool ShouldSpawnConsole => Environment.GetEnvironmentVariable("DEBUG_CONSOLE") == "1";
}
