/*
 * Base dialog for editing the entries of one config list. Subclasses supply ConfigType,
 * DefaultConfig and LastConfigName, and move an entry's fields onto the pCfg panel through
 * OnTagToDialog and OnTagFromDialog. Each list item's Tag holds its Config. The entry shown in the
 * panel is written back to that item when the selection changes, before duplicating and before
 * saving. Items whose name exists in the standard file are grayed and locked. Saving writes the
 * list order plus hidden standard entries to the user file, and the Save button's enabled state
 * serves as the unsaved-changes flag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using UpControlLib;
using UPRes;
using System.Collections.Generic;

namespace UPConfig
{
	public class FormConfig : Form
	{
		protected Msg _msg;
		protected IImageProvider _imageProvider;

		// Current tag
		private ListViewItem _li;

		// Currently selected config
		private Config _curConfig;

		#region Designer

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pList;
		protected System.Windows.Forms.ListView lvFiles;
		protected System.Windows.Forms.ColumnHeader chName;
		protected System.Windows.Forms.Panel pCfg;
		private System.Windows.Forms.Button pbAdd;
		private System.Windows.Forms.Button pbDel;
		private System.Windows.Forms.Button pbSave;
		private System.Windows.Forms.Button pbCancel;
		private System.Windows.Forms.Button pbOK;
		private System.Windows.Forms.Panel pButtons;
		private System.Windows.Forms.Button pbRen;
		protected System.Windows.Forms.Panel pListBtns;
		private System.Windows.Forms.Label lCfg;
		private System.Windows.Forms.Button pbDup;
		private UpControlLib.UpDivider upDivider;
		private System.Windows.Forms.Panel pCfgName;
		private System.Windows.Forms.Label lNoEdit;
		private System.Windows.Forms.Button pbStandard;
		private System.Windows.Forms.Button pbDown;
		private System.Windows.Forms.Button pbUp;
		private System.Windows.Forms.Panel pSplit1;
		private System.Windows.Forms.Panel pSplit2;

		#endregion

		public FormConfig()
		{
			InitializeComponent();

			if( DesignMode )
				return;

			// If the global handlers cannot be obtained, the fields stay null.
			try 
			{
				_msg = UpStuff.GetGlobalMessageHandler();
				_imageProvider = UpStuff.GetGlobalImageProvider();
			}
			catch 
			{
			}
		}

		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad (e);

			if( DesignMode )
				return;

			// Fill non-standard configs
			foreach( Config cfg in ConfigList.Load( ConfigType, false ) )
			{
				if( cfg.Visible )
					lvFiles.Items.Add( cfg.Name ).Tag = cfg;
			}

			// Fill standard configs
			bool unique;
			// A user entry that shares a standard name is grayed and locked, and the standard copy
			// is not added. Only standard-only visible entries get new gray items.
			foreach( Config cfg in ConfigList.Load( ConfigType, true ) )
			{
				unique = true;
				// When a non-standard config exists, show it in gray
				foreach( ListViewItem li in lvFiles.Items )
				{
					if( li.Text == cfg.Name )
					{
						li.ForeColor = SystemColors.GrayText;
						unique = false;
						break;
					}
				}
				// Create item if unique and selectable
				if( unique && cfg.Visible )
				{
					ListViewItem li = lvFiles.Items.Add( cfg.Name ); 
					li.Tag = cfg;
					li.ForeColor = SystemColors.GrayText;
				}
			}

			// Select saved config
			if( lvFiles.Items.Count>0 )
			{
				// Focus item to get shortcuts working, when not using the mouse
				foreach( ListViewItem li in lvFiles.Items )
				{
					// Prefers the current config's name and otherwise the remembered name, falling
					// back to the first item.
					if( ((CurConfig!=null)?CurConfig.Name:LastConfigName) == li.Text )
					{
						li.Focused = true;
						break;
					}
				}
				if( lvFiles.FocusedItem==null)
					lvFiles.Items[0].Focused = true;
				// The focused item is used as the current item throughout the dialog.
				lvFiles.FocusedItem.Selected = true;
				lvFiles.FocusedItem.EnsureVisible();
			}

			// Fill empty space in ListView
			chName.Width = -2;
			// Width -2 sizes the column to the rest of the list; the next line then trims two
			// pixels.
			chName.Width -= 2;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);

			// On OK the focused entry becomes current. Otherwise CurConfig is swapped for the
			// list's instance with the same name.
			if (DialogResult == DialogResult.OK)
			{
				if(lvFiles.FocusedItem!=null)
					CurConfig = lvFiles.FocusedItem.Tag as Config;
			}
			else 
			{
				// reset selected item to the last selected config
				if( CurConfig!=null )
				{
					foreach( ListViewItem li in lvFiles.Items )
					{
						if( CurConfig.Name.Equals( li.Text ) )
						{
							CurConfig = li.Tag as Config;
							break;
						}
					}
				}
			}
		}

		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			base.OnFormClosing (e);
		}

		/// <summary>
		/// Setting true also enables reverting for a grayed current item. Setting false leaves that
		/// button as it is.
		/// </summary>
		public bool Modified
		{
			get { return pbSave.Enabled; }
			set
			{
				pbSave.Enabled = value;
				if(value && _li!=null && _li.ForeColor==SystemColors.GrayText)
					pbStandard.Enabled = value;
			}
		}

		/// <summary>
		/// The base class remembers nothing; subclasses override this to persist the last choice.
		/// </summary>
		[Browsable( false )]
		protected virtual string LastConfigName
		{
			get { return string.Empty; }
			set {}
		}

		protected virtual Type ConfigType
		{
			get { return typeof( Config ); }
		}

		protected virtual Config DefaultConfig
		{
			// ConfigType must have a public parameterless constructor, otherwise GetConstructor
			// returns null.
			get { return ConfigType.GetConstructor(new Type[0]).Invoke(new object[0]) as Config; }
		}

		[Browsable( false )]
		public virtual Config CurConfig
		{
			get 
			{
				return _curConfig;
			}
			set 
			{
				_curConfig = value;
			}
		}

		// Transfer cfg tag values to the dialog
		protected virtual void OnTagToDialog( ListViewItem li )
		{
		}

		// Transfer values of the dialog to li tag
		protected virtual void OnTagFromDialog( ListViewItem li )
		{
		}

		#region Events

		// Check if an item with the proposed name exists
		private bool Exists( string name )
		{
			return Exists( name, null );
		}

		/// <summary>
		/// Case-sensitive text comparison. Passing the item being renamed lets it keep its own
		/// name.
		/// </summary>
		private bool Exists( string name, ListViewItem ignore )
		{
			foreach( ListViewItem li in lvFiles.Items )
			{
				if( li!=ignore && li.Text == name )
					return true;
			}
			return false;
		}

		// On item selection change
		private void lvFiles_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The dialog's values are stored into the previously shown item before _li moves on.
			ListViewItem curli = lvFiles.FocusedItem;
			if(_li!=null)
				OnTagFromDialog( _li );

			_li = curli;

			lCfg.Text = string.Empty;
			// The panel is enabled only when a focused item is also selected.
			if( pCfg.Enabled = (curli!=null && curli.Selected ) )
			{
				bool editable = curli.ForeColor != SystemColors.GrayText;
				lCfg.Text = ( curli.Tag as Config ).Name;
				pbRen.Enabled = pbDel.Enabled = lvFiles.LabelEdit = editable;
				pbDup.Enabled = true;
				pbUp.Enabled = editable && curli.Index>0;
				pbDown.Enabled = editable && curli.Index<lvFiles.Items.Count-1;
				lNoEdit.Visible = !editable;
				// Loading the dialog may raise change handlers that set Modified, so the flag is
				// saved and restored around it.
				bool modified = Modified;
				OnTagToDialog( lvFiles.FocusedItem );
				Modified = modified;
				// Reverting is offered only for grayed items that differ from their standard
				// entry. GetStandard rereads the file each time.
				pbStandard.Enabled = curli.ForeColor==SystemColors.GrayText && !(curli.Tag as Config).Equals( GetStandard( curli.Text ) );
			}

			// Fill empty space in ListView
			chName.Width = -2;
			chName.Width -= 2;
		}

		private void pbAdd_Click(object sender, EventArgs e)
		{
			// Base name is the column header. For example, with "Name" and "Name (1)" taken, n=1
			// gives "Name (1)", then n=2 gives "Name (2)".
			string name = lvFiles.Columns[0].Text;

			// Make a unique name
			int n = 0;
			while( Exists( name ) && n++ < int.MaxValue )
				name = lvFiles.Columns[0].Text + n.ToString(" (#)");

			ListViewItem li = lvFiles.Items.Add( name );
			li.Tag = DefaultConfig;
			(li.Tag as Config).Name = name;

			lvFiles.LabelEdit = true;
			// Starts inline renaming, which lvFiles_AfterLabelEdit validates.
			li.BeginEdit();

			Modified = true;
		}

		private void pbRen_Click(object sender, EventArgs e)
		{
			ListViewItem li = lvFiles.FocusedItem;
			li.BeginEdit();
		}

		private void lvFiles_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			ListViewItem li = lvFiles.Items[ e.Item ];

			// Label is null when the edit is cancelled, and then nothing changes.
			if( e.Label != null )
			{
				// Duplicate or blank names are rejected, and CancelEdit restores the old text.
				if( Exists( e.Label, li ) )
				{
					_msg.ErrorHandler( StringsUPD.CfgNameUsed );
					e.CancelEdit = true;
				}
				else 
				{
					if( e.Label.Trim() == string.Empty )
					{
						_msg.ErrorHandler( StringsUPD.CfgNameInvalid );
						e.CancelEdit = true;
					}
					else
					{
						Modified = true;
						(li.Tag as Config).Name = lCfg.Text = e.Label;
						li.Selected = true;
					}
				}
			}

			// Update column width
			chName.Width = -1;
		}

		private void pbDel_Click(object sender, EventArgs e)
		{
			ListViewItem li = lvFiles.FocusedItem;
			if( li != null )
			{
				int i = li.Index;
				lvFiles.Items.Remove( li );
				Modified = true;
				// After removal, index i points at the next item. For example, deleting index 2 of
				// three items leaves a count of 2, so i becomes 1. With an empty list i becomes
				// -1.
				if( i==lvFiles.Items.Count )
					i--;

				if( i>=0 )
					lvFiles.Items[i].Selected = true;
				else
					pbDup.Enabled = pbRen.Enabled = pbDel.Enabled = false;
			}
		}

		private void pbDup_Click(object sender, EventArgs e)
		{
			ListViewItem li = lvFiles.FocusedItem;
			if( li != null )
			{
				// Make unique new name
				string name;
				// Numbering starts at one, e.g. "Print" gives "Print (1)", or "Print (2)" if that
				// is taken.
				int j = 1;
				do
				{
					name = li.Text + j.ToString(" (#)");

					if( !Exists( name ) )
						break;
				}
				while( j++ < int.MaxValue );

				ListViewItem li2 = lvFiles.Items.Add( name );
				// Flushing first lets the clone carry unsaved dialog edits.
				OnTagFromDialog( li );
				li2.Tag = (li.Tag as Config).Clone();
				(li2.Tag as Config).Name = name;
				lvFiles.LabelEdit = true;
				li2.BeginEdit();
				
				pbSave.Enabled = true;
			}
		}

		// Moving: Up, down
		private void pbUp_Click(object sender, EventArgs e)
		{
			ListViewItem li = lvFiles.FocusedItem;
			if( li != null && li.Index>0 )
			{
				// Swaps by moving the neighbor. With li at 3, removing li2 at 2 shifts li to 2,
				// and inserting at 3 puts li2 below it.
				ListViewItem li2 = lvFiles.Items[li.Index-1]; 
				lvFiles.BeginUpdate();
				lvFiles.Items.Remove( li2 );
				lvFiles.Items.Insert( li.Index+1, li2 );
				li.EnsureVisible();
				lvFiles.EndUpdate();

				pbUp.Enabled = li.Index>0;
				pbDown.Enabled = li.Index<lvFiles.Items.Count-1;
				Modified = true;
			}
		}

		private void pbDown_Click(object sender, EventArgs e)
		{
			ListViewItem li = lvFiles.FocusedItem;
			if( li != null && li.Index<lvFiles.Items.Count-1 )
			{
				// The neighbor below is reinserted at li's index, which places it above li.
				ListViewItem li2 = lvFiles.Items[li.Index+1]; 
				lvFiles.BeginUpdate();
				lvFiles.Items.Remove( li2 );
				lvFiles.Items.Insert( li.Index, li2 );
				li.EnsureVisible();
				lvFiles.EndUpdate();

				pbUp.Enabled = li.Index>0;
				pbDown.Enabled = li.Index<lvFiles.Items.Count-1;
				Modified = true;
			}
		}

		// Replace with standard
		private void pbStandard_Click(object sender, EventArgs e)
		{
			ListViewItem li = lvFiles.FocusedItem;
			if( li != null )
			{
				// Replaces the entry with a freshly loaded standard copy; the item stays grayed.
				Config cfg = GetStandard( li.Text );
				if( cfg != null )
				{
					li.Tag = cfg;
					OnTagToDialog( li );
					Modified = true;
					lvFiles.Focus();
					pbStandard.Enabled = false;
				}
			}
		}

		public Config GetStandard( string sConfigName )
		{
			// Case-sensitive name match that returns the first hit, or null.
			foreach( Config cfg in ConfigList.Load( ConfigType, true ) )
				if( string.Equals( sConfigName, cfg.Name ) )
					return cfg;
			return null;
		}

		// Save all
		private void pbSave_Click(object sender, EventArgs e)
		{
			// Item text becomes each entry's name and list order becomes file order. Hidden
			// standard entries are appended so the user file, which Load prefers, still contains
			// them.
			ConfigList cfgs = new ConfigList();
			if(lvFiles.FocusedItem!=null)
				OnTagFromDialog( lvFiles.FocusedItem );
			foreach( ListViewItem li in lvFiles.Items )
			{
				(li.Tag as Config).Name = li.Text;
				cfgs.Add( li.Tag as Config );
			}
			foreach( Config cfg in ConfigList.Load( ConfigType, true ) )
			{
				// Add standard, not visible items
				if( !cfg.Visible )
					cfgs.Add( cfg );
			}

			ConfigList.Save( ConfigType, cfgs );

			Modified = false;
		}

		// OK
		private void pbOK_Click(object sender, EventArgs e)
		{
			// Saves only when there are unsaved changes, then remembers the focused entry's name.
			if( pbSave.Enabled )
				pbSave_Click( sender, e );

			if(lvFiles.FocusedItem!=null)
				LastConfigName = ( lvFiles.FocusedItem.Tag as Config ).Name;

			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion

		protected int[] getCustomColorsBGR()
		{
			// One value per item in list order. Items without a Config stay 0.
			int[] cc = new int[lvFiles.Items.Count];

			Config cfg;
			Color col;
            for(int i=0; i<lvFiles.Items.Count; i++)
			{
				cfg = lvFiles.Items[i].Tag as Config;
				if(cfg!=null)
				{
					col = Color.FromArgb(cfg.BackColor);
					// Packs into the Win32 COLORREF order 0x00BBGGRR, e.g. pure red (255,0,0)
					// becomes 0x0000FF.
					cc[i] = col.B<<16 | col.G<<8 | col.R;
				}
            }

			return cc;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Designer

		/// <summary>
		/// Layout and texts come from resources. pbCancel's DialogResult closes the form as Cancel,
		/// while pbOK sets OK itself in its handler.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfig));
			this.pList = new System.Windows.Forms.Panel();
			this.lvFiles = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.pListBtns = new System.Windows.Forms.Panel();
			this.pbDown = new System.Windows.Forms.Button();
			this.pbUp = new System.Windows.Forms.Button();
			this.pbAdd = new System.Windows.Forms.Button();
			this.pbDel = new System.Windows.Forms.Button();
			this.pbDup = new System.Windows.Forms.Button();
			this.pbRen = new System.Windows.Forms.Button();
			this.pbStandard = new System.Windows.Forms.Button();
			this.pCfg = new System.Windows.Forms.Panel();
			this.pButtons = new System.Windows.Forms.Panel();
			this.pbOK = new System.Windows.Forms.Button();
			this.pSplit1 = new System.Windows.Forms.Panel();
			this.pbCancel = new System.Windows.Forms.Button();
			this.pSplit2 = new System.Windows.Forms.Panel();
			this.pbSave = new System.Windows.Forms.Button();
			this.lCfg = new System.Windows.Forms.Label();
			this.pCfgName = new System.Windows.Forms.Panel();
			this.lNoEdit = new System.Windows.Forms.Label();
			this.upDivider = new UpControlLib.UpDivider();
			this.pList.SuspendLayout();
			this.pListBtns.SuspendLayout();
			this.pButtons.SuspendLayout();
			this.pCfgName.SuspendLayout();
			this.SuspendLayout();
			// 
			// pList
			// 
			this.pList.Controls.Add(this.lvFiles);
			this.pList.Controls.Add(this.pListBtns);
			resources.ApplyResources(this.pList, "pList");
			this.pList.Name = "pList";
			// 
			// lvFiles
			// 
			this.lvFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName});
			resources.ApplyResources(this.lvFiles, "lvFiles");
			this.lvFiles.FullRowSelect = true;
			this.lvFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvFiles.HideSelection = false;
			this.lvFiles.LabelEdit = true;
			this.lvFiles.MultiSelect = false;
			this.lvFiles.Name = "lvFiles";
			this.lvFiles.UseCompatibleStateImageBehavior = false;
			this.lvFiles.View = System.Windows.Forms.View.Details;
			this.lvFiles.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvFiles_AfterLabelEdit);
			this.lvFiles.SelectedIndexChanged += new System.EventHandler(this.lvFiles_SelectedIndexChanged);
			// 
			// chName
			// 
			resources.ApplyResources(this.chName, "chName");
			// 
			// pListBtns
			// 
			this.pListBtns.Controls.Add(this.pbDown);
			this.pListBtns.Controls.Add(this.pbUp);
			this.pListBtns.Controls.Add(this.pbAdd);
			this.pListBtns.Controls.Add(this.pbDel);
			this.pListBtns.Controls.Add(this.pbDup);
			this.pListBtns.Controls.Add(this.pbRen);
			this.pListBtns.Controls.Add(this.pbStandard);
			resources.ApplyResources(this.pListBtns, "pListBtns");
			this.pListBtns.Name = "pListBtns";
			// 
			// pbDown
			// 
			resources.ApplyResources(this.pbDown, "pbDown");
			this.pbDown.Name = "pbDown";
			this.pbDown.Click += new System.EventHandler(this.pbDown_Click);
			// 
			// pbUp
			// 
			resources.ApplyResources(this.pbUp, "pbUp");
			this.pbUp.Name = "pbUp";
			this.pbUp.Click += new System.EventHandler(this.pbUp_Click);
			// 
			// pbAdd
			// 
			resources.ApplyResources(this.pbAdd, "pbAdd");
			this.pbAdd.Name = "pbAdd";
			this.pbAdd.Click += new System.EventHandler(this.pbAdd_Click);
			// 
			// pbDel
			// 
			resources.ApplyResources(this.pbDel, "pbDel");
			this.pbDel.Name = "pbDel";
			this.pbDel.Click += new System.EventHandler(this.pbDel_Click);
			// 
			// pbDup
			// 
			resources.ApplyResources(this.pbDup, "pbDup");
			this.pbDup.Name = "pbDup";
			this.pbDup.Click += new System.EventHandler(this.pbDup_Click);
			// 
			// pbRen
			// 
			resources.ApplyResources(this.pbRen, "pbRen");
			this.pbRen.Name = "pbRen";
			this.pbRen.Click += new System.EventHandler(this.pbRen_Click);
			// 
			// pbStandard
			// 
			resources.ApplyResources(this.pbStandard, "pbStandard");
			this.pbStandard.Name = "pbStandard";
			this.pbStandard.Click += new System.EventHandler(this.pbStandard_Click);
			// 
			// pCfg
			// 
			resources.ApplyResources(this.pCfg, "pCfg");
			this.pCfg.Name = "pCfg";
			// 
			// pButtons
			// 
			this.pButtons.Controls.Add(this.pbOK);
			this.pButtons.Controls.Add(this.pSplit1);
			this.pButtons.Controls.Add(this.pbCancel);
			this.pButtons.Controls.Add(this.pSplit2);
			this.pButtons.Controls.Add(this.pbSave);
			resources.ApplyResources(this.pButtons, "pButtons");
			this.pButtons.Name = "pButtons";
			// 
			// pbOK
			// 
			resources.ApplyResources(this.pbOK, "pbOK");
			this.pbOK.Name = "pbOK";
			this.pbOK.Click += new System.EventHandler(this.pbOK_Click);
			// 
			// pSplit1
			// 
			resources.ApplyResources(this.pSplit1, "pSplit1");
			this.pSplit1.Name = "pSplit1";
			// 
			// pbCancel
			// 
			this.pbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.pbCancel, "pbCancel");
			this.pbCancel.Name = "pbCancel";
			// 
			// pSplit2
			// 
			resources.ApplyResources(this.pSplit2, "pSplit2");
			this.pSplit2.Name = "pSplit2";
			// 
			// pbSave
			// 
			resources.ApplyResources(this.pbSave, "pbSave");
			this.pbSave.Name = "pbSave";
			this.pbSave.Click += new System.EventHandler(this.pbSave_Click);
			// 
			// lCfg
			// 
			resources.ApplyResources(this.lCfg, "lCfg");
			this.lCfg.Name = "lCfg";
			// 
			// pCfgName
			// 
			this.pCfgName.Controls.Add(this.lNoEdit);
			this.pCfgName.Controls.Add(this.lCfg);
			resources.ApplyResources(this.pCfgName, "pCfgName");
			this.pCfgName.Name = "pCfgName";
			// 
			// lNoEdit
			// 
			resources.ApplyResources(this.lNoEdit, "lNoEdit");
			this.lNoEdit.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lNoEdit.Name = "lNoEdit";
			// 
			// upDivider
			// 
			resources.ApplyResources(this.upDivider, "upDivider");
			this.upDivider.CaptionAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.upDivider.LineColorA = System.Drawing.SystemColors.ControlLightLight;
			this.upDivider.LineColorB = System.Drawing.SystemColors.ControlDarkDark;
			this.upDivider.Name = "upDivider";
			// 
			// FormConfig
			// 
			this.AcceptButton = this.pbOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.pbCancel;
			this.Controls.Add(this.pCfg);
			this.Controls.Add(this.pCfgName);
			this.Controls.Add(this.upDivider);
			this.Controls.Add(this.pButtons);
			this.Controls.Add(this.pList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormConfig";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.pList.ResumeLayout(false);
			this.pListBtns.ResumeLayout(false);
			this.pButtons.ResumeLayout(false);
			this.pCfgName.ResumeLayout(false);
			this.pCfgName.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
