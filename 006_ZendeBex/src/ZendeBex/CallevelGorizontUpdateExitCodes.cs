namespace ZendeBex
{
	/// <summary>
	/// Callers receive these numbers as exit codes, so existing values must keep their numbers.
	/// </summary>
	public enum CallevelGorizontUpdateExitCodes
	{
		Success = 0,
		UnknownProblem = 1,
		WrongParams = 2,
		ExitProcessWaitTimeExpired = 3, // Превышен интервал времени на закрытие запущенной программы. Обновление будет произведено без копирования файлов. Целевая программа запущена не будет. 
		CopyError = 4,
		LaunchProgrammError = 5,
		FilesBlocked = 6
	}
}
