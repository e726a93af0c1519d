namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// One setting that differs between two sets of properties, named by its command
	/// </summary>
	public class ChangeInfo
	{
		private PrimeProbe2Commands.Commands m_eCommand;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="eCommand">The command that writes the setting</param>
		public ChangeInfo(PrimeProbe2Commands.Commands eCommand)
		{
			m_eCommand = eCommand;
		}

		/// <summary>The command that writes the setting</summary>
		public PrimeProbe2Commands.Commands Command { get { return m_eCommand; } }
	}
}
