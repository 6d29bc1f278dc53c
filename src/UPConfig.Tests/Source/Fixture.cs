/*
 * Base of the test classes. Each test gets a fresh random folder under the temp path, set as
 * XDG_DATA_HOME, and a standard file named after the config type beside the program. Dispose
 * removes both. Answer starts a WinForms timer that clicks a named button in the topmost open
 * form, skipping FormConfig windows and forms already given a result, and counts each answer in
 * Answered. Tests run one at a time because they share the standard file and the environment
 * variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace UPConfig.Tests
{
	// Gives each test its own per-user folder, and a standard file beside the program for its time
	public abstract class Fixture : IDisposable
	{
		protected readonly string UserDir = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
		protected readonly string Standard;

		protected Fixture( string name )
		{
			Environment.SetEnvironmentVariable( "XDG_DATA_HOME", UserDir );
			Standard = Path.Combine( Application.StartupPath, name + ".cfg" );
		}

		protected string UserFile
		{
			// The standard file's name, inside Config.SaveDir.
			get { return Path.Combine( Config.SaveDir, Path.GetFileName( Standard ) ); }
		}

		public void Dispose()
		{
			File.Delete( Standard );
			if( Directory.Exists( UserDir ) )
				Directory.Delete( UserDir, true );
		}

		protected int Answered;

		// Answers each dialog that opens with the next of these buttons, any later one with Cancel
		protected Timer Answer( params string[] buttons )
		{
			Queue<string> answers = new Queue<string>( buttons );
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				// The most recently opened form is taken to be the dialog awaiting an answer.
				Form form = Application.OpenForms[Application.OpenForms.Count-1];
				if( !( form is FormConfig ) && form.DialogResult == DialogResult.None )
				{
					Answered++;
					// A form with no button of that text is closed instead.
					if( !Click( form, answers.Count>0 ? answers.Dequeue() : "Cancel" ) )
						form.Close();
				}
			};
			timer.Start();
			return timer;
		}

		protected static bool Click( Control parent, string text )
		{
			foreach( Control c in parent.Controls )
			{
				if( c is Button && c.Text == text )
				{
					( c as Button ).PerformClick();
					return true;
				}
				// Searches nested containers depth first, so buttons inside panels are found too.
				if( Click( c, text ) )
					return true;
			}
			return false;
		}

		protected static string Show( ConfigList cl )
		{
			string s = cl.Version;
			foreach( Config cfg in cl )
				s += "|" + cfg.Name + ":" + cfg.Comment;
			return s;
		}
	}
}
