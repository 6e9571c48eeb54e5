// Stand-in for the Android native dialog plug-in (DialogManager). There is no device here: the dialog is
// printed with its buttons, and the choice is read from the next line of standard input ("1", the first
// button, answers true).
using System;

public class DialogManager
{
	static DialogManager instance;
	string decide, cancel;

	public static DialogManager Instance => instance ??= new DialogManager();

	public void SetLabel(string decide, string cancel, string close)
	{
		this.decide = decide;
		this.cancel = cancel;
	}

	public void ShowSelectDialog(string title, string message, Action<bool> del)
	{
		Console.WriteLine("[Dialog] " + title + ": " + message + "\n  1 " + decide + "\n  2 " + cancel);
		del(Console.ReadLine()?.Trim() == "1");
	}
}
