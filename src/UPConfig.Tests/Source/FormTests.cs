/*
 * Drives FormPenConfig through its modal dialog. Pen.cfg from the test output is copied in as the
 * standard file, and the static last name is cleared first. Run shows the dialog and performs the
 * steps in its Shown handler, closing the dialog afterwards if the steps left it open. It then
 * rethrows any failure from the steps. Other helpers find controls by name, read the list as text,
 * select items and end label edits.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using UPConfig.Example;
using Xunit;

namespace UPConfig.Tests
{
	// The dialog's jobs, through FormPenConfig as the example program opens it
	public class FormTests : Fixture
	{
		public FormTests() : base( "Pen" )
		{
			File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Pen.cfg" ), Standard );
			// _lastConfigName is static and would otherwise carry a selection over from an earlier
			// test in the same process.
			typeof( FormPenConfig ).GetField( "_lastConfigName", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, string.Empty );
		}

		private static void Save( params PenConfig[] pens )
		{
			ConfigList cl = new ConfigList();
			cl.AddRange( pens );
			ConfigList.Save( typeof( PenConfig ), cl );
		}

		private string Saved()
		{
			return Show( ConfigList.Load( typeof( PenConfig ), false ) );
		}

		// Opens the dialog as the program does and takes these steps in it
		private static FormPenConfig Run( Action<FormPenConfig> steps )
		{
			FormPenConfig form = new FormPenConfig();
			// An exception in Shown would surface inside the message loop. Capturing it lets Run
			// rethrow it after ShowDialog returns, with its original stack trace.
			ExceptionDispatchInfo error = null;
			form.Shown += delegate
			{
				try
				{
					steps( form );
				}
				catch( Exception e )
				{
					error = ExceptionDispatchInfo.Capture( e );
				}
				// Steps that press OK or Cancel have already set DialogResult; otherwise closing
				// here ends ShowDialog.
				if( form.DialogResult == DialogResult.None )
					form.Close();
			};
			form.ShowDialog();
			if( error != null )
				error.Throw();
			return form;
		}

		private static T Get<T>( Form form, string name ) where T : Control
		{
			// Find with true searches all nested controls; a missing name makes [0] throw.
			return form.Controls.Find( name, true )[0] as T;
		}

		private static void Press( Form form, string name )
		{
			Get<Button>( form, name ).PerformClick();
		}

		// The list as the user sees it: gray ones end in *, the selected one starts with >
		private static string List( Form form )
		{
			return string.Join( " ", Get<ListView>( form, "lvFiles" ).Items.Cast<ListViewItem>().Select( li =>
				( li.Selected ? ">" : "" ) + li.Text + ( li.ForeColor == SystemColors.GrayText ? "*" : "" ) ) );
		}

		// Clicks the item
		private static void Select( Form form, string name )
		{
			ListViewItem li = Get<ListView>( form, "lvFiles" ).Items.Cast<ListViewItem>().First( i => i.Text == name );
			// Sets focus as well as selection, as a mouse click does.
			li.Focused = true;
			li.Selected = true;
		}

		// Ends a label edit as the ListView does: the event, then the new text unless it was cancelled
		private static bool EditLabel( Form form, int index, string label )
		{
			ListView lv = Get<ListView>( form, "lvFiles" );
			LabelEditEventArgs e = new LabelEditEventArgs( index, label );
			// OnAfterLabelEdit is protected, so reflection raises AfterLabelEdit; a handler
			// refuses a name by setting CancelEdit.
			typeof( ListView ).GetMethod( "OnAfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( lv, new object[] { e } );
			if( !e.CancelEdit )
				lv.Items[index].Text = label;
			return !e.CancelEdit;
		}

		[Fact]
		public void OpenListsTheUsersThenTheStandardOnesAndSelectsTheFirst()
		{
			Save( new PenConfig { Name = "Mine", Width = 4 }, new PenConfig { Name = "Thin", Width = 9 } );
			Run( form =>
			{
				// The user's Mine comes first. Thin is drawn gray even though the user saved it,
				// and Mine's width 4 is in the editor.
				Assert.Equal( ">Mine Thin* Normal* Marker*", List( form ) );
				Assert.Equal( 4, Get<NumericUpDown>( form, "nudWidth" ).Value );
				Assert.False( Get<Label>( form, "lNoEdit" ).Visible );
				Select( form, "Normal" );
				Assert.Equal( 3, Get<NumericUpDown>( form, "nudWidth" ).Value );
				// lNoEdit appears for Normal, a gray item.
				Assert.True( Get<Label>( form, "lNoEdit" ).Visible );
			} );
		}

		[Fact]
		public void AddGivesUniqueNamesFromTheColumnHeader()
		{
			Run( form =>
			{
				Press( form, "pbAdd" );
				Press( form, "pbAdd" );
				// Both new names come from the column header, the second with " (1)". They are
				// appended at the end, and the selection stays on Thin.
				Assert.Equal( ">Thin* Normal* Marker* Configuration Configuration (1)", List( form ) );
				Assert.True( Get<Button>( form, "pbSave" ).Enabled );
			} );
		}

		[Fact]
		public void RenameRefusesAUsedOrEmptyName()
		{
			Save( new PenConfig { Name = "Mine" } );
			Run( form =>
			{
				// Each refusal opens one message box, answered with OK; Answered counts both.
				using( Answer( "OK", "OK" ) )
				{
					Assert.False( EditLabel( form, 0, "Normal" ) );
					Assert.False( EditLabel( form, 0, " " ) );
				}
				Assert.Equal( 2, Answered );
				Assert.True( EditLabel( form, 0, "Pencil" ) );
				Assert.Equal( ">Pencil Thin* Normal* Marker*", List( form ) );
				Assert.Equal( "Pencil", Get<Label>( form, "lCfg" ).Text );
			} );
		}

		[Fact]
		public void DeleteSelectsTheNextOne()
		{
			Save( new PenConfig { Name = "Mine" }, new PenConfig { Name = "Other", Width = 5 } );
			Run( form =>
			{
				Press( form, "pbDel" );
				// Deleting the selected first item selects Other, and its width 5 reaches the
				// editor.
				Assert.Equal( ">Other Thin* Normal* Marker*", List( form ) );
				Assert.Equal( 5, Get<NumericUpDown>( form, "nudWidth" ).Value );
			} );
		}

		[Fact]
		public void DuplicateIsASeparateCopyWithTheEditorsValues()
		{
			Run( form =>
			{
				NumericUpDown nudWidth = Get<NumericUpDown>( form, "nudWidth" );
				nudWidth.Value = 7;
				Press( form, "pbDup" );
				Select( form, "Thin (1)" );
				Assert.Equal( "Thin* Normal* Marker* >Thin (1)", List( form ) );
				Assert.Equal( 7, nudWidth.Value );
				// The copy was made with width 7. Changing it to 8 leaves Thin at 7, so the two
				// are separate objects.
				nudWidth.Value = 8;
				Select( form, "Thin" );
				Assert.Equal( 7, nudWidth.Value );
			} );
		}

		[Fact]
		public void DownMovesTheSelectedOneBelowTheNext()
		{
			Save( new PenConfig { Name = "A" }, new PenConfig { Name = "B" } );
			Run( form =>
			{
				Press( form, "pbDown" );
				// The selection follows A down, which enables Up.
				Assert.Equal( "B >A Thin* Normal* Marker*", List( form ) );
				Assert.True( Get<Button>( form, "pbUp" ).Enabled );
			} );
		}

		[Fact]
		public void StandardPutsBackAChangedStandardOne()
		{
			Save( new PenConfig { Name = "Thin", Width = 9 } );
			Run( form =>
			{
				// Thin gets back the standard width 1. Standard then disables itself.
				Press( form, "pbStandard" );
				Assert.Equal( 1, Get<NumericUpDown>( form, "nudWidth" ).Value );
				Assert.False( Get<Button>( form, "pbStandard" ).Enabled );
				Press( form, "pbSave" );
			} );
			Assert.StartsWith( "4.7.2.1|Thin:Fine lines|", Saved() );
		}

		[Fact]
		public void SaveWritesTheListAndTheInvisibleStandardOnes()
		{
			Save( new PenConfig { Name = "Mine" } );
			Run( form =>
			{
				Get<TextBox>( form, "tbComment" ).Text = "m";
				Press( form, "pbSave" );
				Assert.False( Get<Button>( form, "pbSave" ).Enabled );
			} );
			// Eraser is not in the list yet is written, so hidden standard configs survive a save.
			Assert.Equal( "4.7.2.1|Mine:m|Thin:Fine lines|Normal:|Marker:Highlighting|Eraser:", Saved() );
		}

		[Fact]
		public void OkSavesAndPicksTheSelectedOneCancelSavesNothing()
		{
			Run( form =>
			{
				Get<TextBox>( form, "tbComment" ).Text = "x";
				Press( form, "pbCancel" );
			} );
			// Cancel after an edit leaves no user file.
			Assert.False( File.Exists( UserFile ) );

			FormPenConfig picked = Run( form =>
			{
				Select( form, "Normal" );
				Get<TextBox>( form, "tbComment" ).Text = "x";
				Press( form, "pbOK" );
			} );
			// OK saved the edit and picked the selected pen. Reopening the dialog selects Normal
			// again.
			Assert.Equal( "Normal", picked.CurConfig.Name );
			Assert.Contains( "|Normal:x|", Saved() );
			Run( form => Assert.Equal( "Thin* >Normal* Marker*", List( form ) ) );
		}

		[Fact]
		public void TheColourDialogGetsTheBackColoursAsCustomColours()
		{
			Run( form =>
			{
				using( Answer( "Cancel" ) )
					Press( form, "pbColor" );
				ColorDialog colorDialog = typeof( FormPenConfig ).GetField( "colorDialog", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( form ) as ColorDialog;
				// The third custom slot, read after the colour dialog was cancelled; Answered
				// shows the dialog opened once.
				Assert.Equal( 0x00FFFF, colorDialog.CustomColors[2] );
			} );
			Assert.Equal( 1, Answered );
		}
	}
}
