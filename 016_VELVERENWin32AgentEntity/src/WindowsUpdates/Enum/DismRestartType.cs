namespace VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;

public enum DismRestartType
{
	No = 0,
	Possible = 1,
	Required = 2,
	// Names the callers use for the members above.
	NoRestart = No,
}
