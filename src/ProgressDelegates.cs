namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>Clears the progress display</summary>
	public delegate void Progress_Clear();

	/// <summary>Closes the progress display</summary>
	public delegate void Progress_Close();

	/// <summary>Steps the progress display on by one</summary>
	public delegate void Progress_Increment();

	/// <summary>Sets the progress footer text</summary>
	public delegate void Progress_SetFooter(string a_strMessage);

	/// <summary>Sets the progress maximum value</summary>
	public delegate void Progress_SetMax(int a_intMaxValue);

	/// <summary>Sets the progress text</summary>
	public delegate void Progress_SetText(string a_strMessage);

	/// <summary>Sets the progress title</summary>
	public delegate void Progress_SetTitle(string a_strMessage);

	/// <summary>Sets the progress value</summary>
	public delegate void Progress_SetValue(int a_intValue);
}
