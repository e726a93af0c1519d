namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// The probe's display language
	/// </summary>
	public class Languages
	{
		/// <summary>Languages by the probe's code</summary>
		public enum Language
		{
			EN = 0
		}

		private Language m_eLanguage;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="eLanguage">The language</param>
		public Languages(Language eLanguage)
		{
			m_eLanguage = eLanguage;
		}

		/// <summary>The language</summary>
		public Language Lang { get { return m_eLanguage; } }
	}
}
