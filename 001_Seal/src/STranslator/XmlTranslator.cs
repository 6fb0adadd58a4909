/*
 * Loads translation tables from XML, merges more files, strings or embedded resources into them,
 * and rewrites the text of Windows Forms controls by lookup. Each load parses a document and
 * passes its root to readGroups, which merges every Group's Source-to-Dest pairs into Groups by
 * group name. General is then pointed at the group named General. tr looks a string up in General
 * and then in CurrentGroup, so a match in the current group wins. beginGroup and endGroup save and
 * restore CurrentGroup on GroupStack, so they must be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Reflection;

/*
  ----------------------------------------
  sample for xmltranslation file
  ----------------------------------------
<?xml version="1.0" ?>
<XmlTranslator version="1">
  <Languages>
    <Language id="1" name="English" />
    <Language id="2" name="Japanese" />
  </Languages>
  <Group name="General">
    <String>
      <Source>File</Source>
      <Dest lang="2">File</Dest>
    </String>
    <String>
      <Source>Button</Source>
      <Dest lang="2">Button</Dest>
    </String>
  </Group>
</XmlTranslator>
*/
namespace Seal.STranslator
{
	public class XmlTranslator
	{
		/// <summary>
		/// Maps each group name to its table from Source text to Dest text; stays null until a
		/// document with a root element is read, and later loads merge into it.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> Groups = null;
		/// <summary>
		/// Table of the group named General, which tr consults on every lookup whatever group is
		/// current.
		/// </summary>
		Dictionary<string, string> General = null;
		/// <summary>
		/// Table chosen by beginGroup; null means tr consults only General.
		/// </summary>
		Dictionary<string, string> CurrentGroup = null;
		/// <summary>
		/// Holds the saved CurrentGroup values, one for each beginGroup not yet closed by endGroup.
		/// </summary>
		Stack<Dictionary<string, string>> GroupStack = null;

		public XmlTranslator(string filename)
		{
			try
			{
				GroupStack = new Stack<Dictionary<string, string>>();
				XmlDocument doc = new XmlDocument();
				doc.Load(filename);
				this.readGroups(doc.DocumentElement);
				if (this.Groups != null)
				{
					// A group named General must exist after this load, or the indexer throws
					// KeyNotFoundException and the exception leaves the constructor.
					this.General = this.Groups["General"];
				}
				this.CurrentGroup = null;
			}
			catch
			{
				this.General = null;
				this.Groups = null;
				throw;
			}
		}

		/// <summary>
		/// Merges another file into the tables; returns true on success, and parse or load errors
		/// propagate to the caller.
		/// </summary>
		public bool Include(string filename)
		{
			bool ret = false;
			try
			{
				if (GroupStack == null)
				{
					GroupStack = new Stack<Dictionary<string, string>>();
				}
				XmlDocument doc = new XmlDocument();
				doc.Load(filename);
				this.readGroups(doc.DocumentElement);
				if (this.Groups != null)
				{
					this.General = this.Groups["General"];
				}
				// Any group selected before the load is dropped, so beginGroup must be called
				// again after an include.
				this.CurrentGroup = null;
				ret = true;
			}
			catch
			{
				ret = false;
				throw;
			}

			return ret;
		}

		/// <summary>
		/// Merges an XML string into the tables; unlike Include, errors are swallowed and the
		/// result is false.
		/// </summary>
		public bool Append(string xml)
		{
			bool ret = false;
			try
			{
				if (GroupStack == null)
				{
					GroupStack = new Stack<Dictionary<string, string>>();
				}
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				this.readGroups(doc.DocumentElement);
				if (this.Groups != null)
				{
					this.General = this.Groups["General"];
				}
				this.CurrentGroup = null;
				ret = true;
			}
			catch
			{
				// Every exception ends here. If the XML parses but no group named General exists,
				// the new groups are already merged before the indexer throws, yet the result is
				// false.
				ret = false;
			}
			return ret;
		}

		public XmlTranslator(StreamReader reader)
		{
			try
			{
				GroupStack = new Stack<Dictionary<string, string>>();				
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				this.readGroups(doc.DocumentElement);
				if (this.Groups != null)
				{
					this.General = this.Groups["General"];
				}
				this.CurrentGroup = null;
			}
			catch
			{
				this.General = null;
				this.Groups = null;
				throw;
			}
		}

		public bool Include(System.IO.StreamReader reader)
		{
			bool ret = false;
			try
			{
				if (GroupStack == null)
				{
					GroupStack = new Stack<Dictionary<string, string>>();
				}
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				this.readGroups(doc.DocumentElement);
				if (this.Groups != null)
				{
					this.General = this.Groups["General"];
				}
				this.CurrentGroup = null;
				ret = true;
			}
			catch
			{
				ret = false;
				throw;
			}

			return ret;
		}

		/// <summary>
		/// Reads every Group element at any depth below root, and every String element at any depth
		/// inside each group, because GetElementsByTagName searches all descendants. For each
		/// String it uses only the first Source and the first Dest, whatever lang the Dest carries.
		/// </summary>
		void readGroups(XmlElement root)
		{
			if (root == null)
			{
				return;
			}

			try
			{
				if (Groups == null)
				{
					Groups = new Dictionary<string, Dictionary<string, string>>();
				}
				XmlNodeList groups = root.GetElementsByTagName("Group");
				if (groups != null)
				{
					foreach (XmlNode group_node in groups)
					{
						Dictionary<string, string> group1 = new Dictionary<string, string>();
						XmlElement group_elem = group_node as XmlElement;
						// A Group without a name attribute gets the empty string as its key.
						string key = group_elem.GetAttribute("name");
						XmlNodeList strings_elems = group_elem.GetElementsByTagName("String");
						foreach (XmlNode strings_node in strings_elems)
						{
							XmlElement strings_elem = strings_node as XmlElement;
							XmlNodeList src_elems = null;
							XmlNodeList dest_elems = null;
							if (strings_elem != null)
							{
								src_elems = strings_elem.GetElementsByTagName("Source");
								dest_elems = strings_elem.GetElementsByTagName("Dest");
							}
							if (src_elems != null && dest_elems != null && 0 < src_elems.Count && 0 < dest_elems.Count)
							{
								string text = src_elems[0].InnerText;
								// Within one Group element the first entry for a Source wins, and
								// later duplicates are ignored.
								if (!group1.ContainsKey(text))
								{
									string trans = dest_elems[0].InnerText;
									group1.Add(text, trans);
								}
							}
						}
						// A group that already exists is updated in place. For example, if General
						// maps File to A and a later load maps File to B, tr("File") then returns
						// B. The General field sees this without being reassigned, because it
						// refers to the same dictionary.
						if (Groups.ContainsKey(key) == false)
						{
							Groups.Add(key, group1);
						}
						else
						{
							Dictionary<string, string> group2 = Groups[key];
							if (group2 == null)
							{
								Groups.Add(key, group1);
							}
							else
							{
								foreach (var kvp in group1)
								{
									if (group2.ContainsKey(kvp.Key))
									{
										group2[kvp.Key] = kvp.Value;
									}
									else
									{
										group2.Add(kvp.Key, kvp.Value);
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Appends the text of a manifest resource from the named assembly, guarded by the caller's
		/// flag. The flag becomes true whenever the block ends without an exception, even if the
		/// resource is absent or Append returns false, so the caller will not try again. Any
		/// exception is discarded and leaves the flag false.
		/// </summary>
		public void PresetAssemblyTransfer(string assembly_name, string resource_name, ref bool attached_transfer)
		{
			if (!attached_transfer)
			{
				try
				{
					Assembly asm = Assembly.Load(assembly_name);
					using (Stream rc_stream = asm.GetManifestResourceStream(resource_name))
					{
						if (rc_stream != null)
						{
							using (StreamReader reader = new StreamReader(rc_stream))
							{
								string str = reader.ReadToEnd();
								if (str != null)
								{
									this.Append(str);
								}
							}
						}
					}
					attached_transfer = true;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The current selection is pushed before switching, so one endGroup undoes each call. An
		/// unknown name leaves CurrentGroup unchanged but is still pushed, which keeps the pairing
		/// intact. If Groups is null, the push has already happened when the exception is
		/// discarded.
		/// </summary>
		public void beginGroup(string group)
		{
			try
			{
				GroupStack.Push(this.CurrentGroup);
				if (Groups.ContainsKey(group))
				{
					this.CurrentGroup = Groups[group];
				}
			}
			catch (Exception)
			{
			}
		}

		
		/// <summary>
		/// Restores the selection saved by the matching beginGroup. On an empty stack Pop throws,
		/// the exception is discarded and CurrentGroup stays as it was.
		/// </summary>
		public void endGroup()
		{
			try
			{
				this.CurrentGroup = GroupStack.Pop();
			}
			catch (Exception)
			{ 
			}

		}

		/// <summary>
		/// Returns the translation, or the input unchanged when neither table has it. In a
		/// translation, each two-character sequence of a backslash and n becomes
		/// Environment.NewLine; untranslated text is not touched. Null and empty input are returned
		/// as they are.
		/// </summary>
		public string tr(string from)
		{
			string ret = null;
			if (string.IsNullOrEmpty(from)) 
			{
				return from;
			}			
			if (this.General != null && this.General.ContainsKey(from))
			{
				ret = this.General[from];
			}

			if (this.CurrentGroup != null && this.CurrentGroup.ContainsKey(from))
			{
				ret = this.CurrentGroup[from];
			}

			if (ret != null)
			{
				from = ret.Replace(@"\n", Environment.NewLine);
			}
			return from;
		}



		/// <summary>
		/// Translates the context menu, then runs the handler for the first type in the chain that
		/// matches, then recurses into the child controls. The order matters where types derive
		/// from one another. A TabPage is a Panel, so when recursion reaches a page that
		/// tr_TabControl has already translated, it lands in the empty tr_Panel and is not looked
		/// up a second time.
		/// </summary>
		public void tr_controls(System.ComponentModel.Component component)
		{
			tr_ContextMenu(component as Control);

			if (component is System.Windows.Forms.Form)
			{
				tr_Form((System.Windows.Forms.Form)component);
			}
			else if (component is System.Windows.Forms.TabControl)
			{
				tr_TabControl((System.Windows.Forms.TabControl)component);
			}
			else if (component is System.Windows.Forms.Panel)
			{
				tr_Panel((System.Windows.Forms.Panel)component);
			}
			else if (component is System.Windows.Forms.Label)
			{
				tr_Label((System.Windows.Forms.Label)component);
			}
			else if (component is System.Windows.Forms.Button)
			{
				tr_Button((System.Windows.Forms.Button)component);
			}
			else if (component is System.Windows.Forms.RadioButton)
			{
				tr_RadioButton((System.Windows.Forms.RadioButton)component);
			}
			else if (component is System.Windows.Forms.CheckBox)
			{
				tr_CheckBox((System.Windows.Forms.CheckBox)component);
			}
			else if (component is System.Windows.Forms.ComboBox)
			{
				tr_ComboBox((System.Windows.Forms.ComboBox)component);
			}
			else if (component is System.Windows.Forms.GroupBox)
			{
				tr_GroupBox((System.Windows.Forms.GroupBox)component);
			}
			else if (component is System.Windows.Forms.TextBox)
			{
				tr_TextBox((System.Windows.Forms.TextBox)component);
			}
			else if (component is System.Windows.Forms.ToolStrip)
			{
				tr_ToolStrip((System.Windows.Forms.ToolStrip)component);
			}
			else if (component is System.Windows.Forms.ListBox)
			{
				tr_ListBox((System.Windows.Forms.ListBox)component);
			}
			else if (component is System.Windows.Forms.ListView)
			{
				tr_ListView((System.Windows.Forms.ListView)component);
			}
			Control ctl = component as Control;
			if (ctl != null && ctl.HasChildren)
			{
				foreach (Control child in ctl.Controls)
				{
					this.tr_controls(child);
				}
			}
		}

		/// <summary>
		/// Translates the caption and the strip assigned as MainMenuStrip; tr_MenuStrip ignores a
		/// null strip.
		/// </summary>
		public void tr_Form(System.Windows.Forms.Form ctl)
		{
			ctl.Text = this.tr(ctl.Text);
			this.tr_MenuStrip(ctl.MainMenuStrip);
		}

		public void tr_MenuStrip(System.Windows.Forms.MenuStrip menu)
		{
			if (menu != null)
			{
				System.Windows.Forms.ToolStripItemCollection items = menu.Items;
				if (items != null && 0 < items.Count)
				{
					foreach (System.Windows.Forms.ToolStripItem child in items)
					{
						this.tr_ToolStripMenuItem(child);
					}
				}
			}
		}

		/// <summary>
		/// Translates the text and tool tip, then descends into drop-down items at any depth, so
		/// one call on a top-level item covers its whole menu tree.
		/// </summary>
		public void tr_ToolStripMenuItem(System.Windows.Forms.ToolStripItem child)
		{
			child.Text = this.tr(child.Text);
			child.ToolTipText = this.tr(child.ToolTipText);
			System.Windows.Forms.ToolStripDropDownItem parentMenu = child as System.Windows.Forms.ToolStripDropDownItem;
			if (parentMenu != null && parentMenu.HasDropDownItems)
			{
				foreach (System.Windows.Forms.ToolStripItem child2 in parentMenu.DropDownItems)
				{
					this.tr_ToolStripMenuItem(child2);
				}
			}
		}

		public void tr_ContextMenu(System.Windows.Forms.Control ctl)
		{
			if (ctl != null)
			{
				System.Windows.Forms.ContextMenuStrip contextMenu = ctl.ContextMenuStrip;
				if (contextMenu != null)
				{
					System.Windows.Forms.ToolStripItemCollection items = contextMenu.Items;
					if (items != null && 0 < items.Count)
					{
						foreach (System.Windows.Forms.ToolStripItem child in items)
						{
							this.tr_ToolStripMenuItem(child);
						}
					}
				}
			}
		}

		/// <summary>
		/// Recursively translates a classic MenuItem and all of its submenus.
		/// </summary>
		public void tr_MenuItem(System.Windows.Forms.MenuItem mitem)
		{
			if (mitem != null)
			{
				mitem.Text = this.tr(mitem.Text);
				if (mitem.MenuItems != null)
				{
					foreach (System.Windows.Forms.MenuItem child in mitem.MenuItems)
					{
						this.tr_MenuItem(child);
					}
				}
			}
		}

		

		/// <summary>
		/// Translates the tab control's own text, then the text and tool tip of each page.
		/// </summary>
		public void tr_TabControl(System.Windows.Forms.TabControl control)
		{
			if (control != null)
			{
				control.Text = this.tr(control.Text);
				if (control.TabPages != null)
				{
					foreach (System.Windows.Forms.TabPage child in control.TabPages)
					{
						this.tr_TabPage(child);
					}
				}
			}
		}

		public void tr_TabPage(System.Windows.Forms.TabPage control)
		{
			if (control != null)
			{
				control.Text = this.tr(control.Text);
				control.ToolTipText = this.tr(control.ToolTipText);
			}
		}

		/// <summary>
		/// Each item goes through tr_ToolStripMenuItem, so drop-down buttons on a tool strip also
		/// get their sub-items translated.
		/// </summary>
		public void tr_ToolStrip(System.Windows.Forms.ToolStrip ctl)
		{
			System.Windows.Forms.ToolStripItemCollection items = ctl.Items;
			if (items != null && 0 < items.Count)
			{
				foreach (System.Windows.Forms.ToolStripItem child in items)
				{
					this.tr_ToolStripMenuItem(child);
				}
			}
		}

		public void tr_ToolStripItem(System.Windows.Forms.ToolStripItem child)
		{
			child.Text = this.tr(child.Text);
			child.ToolTipText = this.tr(child.ToolTipText);
		}

		/// <summary>
		/// The panel's own text is not translated; its children are still reached by the recursion
		/// in tr_controls.
		/// </summary>
		public void tr_Panel(System.Windows.Forms.Panel ctl)
		{
			
		}

		public void tr_Label(System.Windows.Forms.Label ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		public void tr_Button(System.Windows.Forms.Button ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		public void tr_RadioButton(System.Windows.Forms.RadioButton ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		public void tr_CheckBox(System.Windows.Forms.CheckBox ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		public void tr_ComboBox(System.Windows.Forms.ComboBox ctl)
		{
			ctl.Text = this.tr(ctl.Text);
			// Items are translated into a separate list first because the collection cannot be
			// modified while enumerating; non-string items throw InvalidCastException. The selection
			// is put back after the items are replaced.
			int selected = ctl.SelectedIndex;
			List<string> items = new List<string>();
			foreach(string str in ctl.Items)
			{
				string item = tr(str);
				items.Add(item);
			}
			ctl.Items.Clear();
			foreach (string item in items)
			{
				ctl.Items.Add(item);
			}
			// A SelectedIndex of -1, meaning nothing was selected, is restored as -1.
			ctl.SelectedIndex = selected;
		}

		public void tr_GroupBox(System.Windows.Forms.GroupBox ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		public void tr_TextBox(System.Windows.Forms.TextBox ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		/// <summary>
		/// Only Text goes through tr; the items in the list are left unchanged.
		/// </summary>
		public void tr_ListBox(System.Windows.Forms.ListBox ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}

		public void tr_ListView(System.Windows.Forms.ListView ctl)
		{
			ctl.Text = this.tr(ctl.Text);
		}
	}
}
