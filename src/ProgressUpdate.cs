/*
 * Progress-bar changes are packaged as event arguments. Each static helper turns its value into
 * text, wraps it in a ProgressUpdate tagged with an UpdateType, and raises the given
 * ProgressUpdateEvent, doing nothing when the delegate is null. A receiver reads Type to learn
 * what kind of change it is, and reads Value for that change's argument as text.
 */
using System;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// Event delegate - fires progress update events as required
	/// </summary>
	public delegate void ProgressUpdateEvent(object sender, ProgressUpdate e);

	/// <summary>
	/// Contains the type of update and the required value for progress bar updates
	/// </summary>
	public class ProgressUpdate : EventArgs
	{
		/// <summary>Type of updated action</summary>
		public enum UpdateType
		{
			Text,
			Title,
			Footer,
			Value,
			Max,
			Step,
			Clear
		}

		/// <summary>Update type</summary>
		private ProgressUpdate.UpdateType m_UpdateType;

		#region Static Methods
		/// <summary>
		/// The value is always the fixed text "1", so a handler receives one step per call.
		/// </summary>
		public static void Step( ProgressUpdateEvent UpdateEvent, object sender )
		{
			// Every helper has this guard, so calling it with no subscribers is a no-op.
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Step, "1") );
		}

		public static void SetValue( ProgressUpdateEvent UpdateEvent, object sender, int a_intValue )
		{
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Value, a_intValue.ToString() ) );
		}

		public static void SetValue( ProgressUpdateEvent UpdateEvent, object sender, double a_dblValue )
		{
			// Formatting uses "F2" in the current culture, so 3.14159 becomes "3.14"; precision
			// past two decimals is lost.
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Value, a_dblValue.ToString("F2")) );
		}

		public static void SetMax( ProgressUpdateEvent UpdateEvent, object sender, int a_intMax )
		{
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Max, a_intMax.ToString() ) );
		}

		public static void SetText( ProgressUpdateEvent UpdateEvent, object sender, string a_strText )
		{
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Text, a_strText ) );
		}

		public static void SetTitle( ProgressUpdateEvent UpdateEvent, object sender, string a_strText )
		{
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Title, a_strText ) );
		}
		
		public static void SetFooter( ProgressUpdateEvent UpdateEvent, object sender, string a_strText )
		{
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Footer, a_strText ) );
		}

		/// <summary>
		/// Because this helper is private, only code inside this class can raise a Clear update. It
		/// sends an empty value.
		/// </summary>
		private static void Clear( ProgressUpdateEvent UpdateEvent, object sender )
		{
			if( UpdateEvent != null )
				UpdateEvent( sender, new ProgressUpdate( UpdateType.Clear, "" ) );
		}

		#endregion




		/// <summary>
		/// String value representing the corresponding update value
		/// </summary>
		public string Value
		{
			get{ return this.m_strValue; }
		}

		/// <summary>
		/// Returns the update type
		/// </summary>
		public ProgressUpdate.UpdateType Type
		{
			get{ return this.m_UpdateType ; }
		}

		/// <summary>Update value</summary>
		private string m_strValue = "";

		/// <summary>
		/// Both arguments are stored as given, with no check that the value fits the type; a null
		/// value is kept as null.
		/// </summary>
		public ProgressUpdate( ProgressUpdate.UpdateType update, string strValue)
		{
			this.m_UpdateType = update;
			this.m_strValue = strValue;
		}
	}
}
