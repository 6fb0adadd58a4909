/*
 * xUnit tests for the add-in. They cover the ribbon definitions that answer the host's callbacks,
 * the contact clipboard singleton, the finder's walk over address-book members, and the list view
 * wrapper's columns, sizing and update nesting. A whole Start and Stop of AddinLogic is tested
 * too. Files go to fresh folders from Temp.Dir in SealTests.cs. The AddinLogic test swaps
 * XDG_CONFIG_HOME and the UI culture and puts both back in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SsAddin;
using SsAddin.Logic.Addrbook;
using SsAddin.Ribbons;
using SsAddin.Settings;
using SsOutlook;
using Xunit;

public class TagDefinitionsTests
{
	/// <summary>
	/// The group definitions are shared static objects, so state set through one TagDefinitions
	/// shows in every holder of the same groups.
	/// </summary>
	readonly TagDefinitions Explorer = new TagDefinitions("explorer", new List<GroupDefinition> { TagDefinitions.AddrbookExplorerMailGroup, TagDefinitions.AboutGroup });

	[Fact]
	public void KnownIds_AnswerFromTheSharedDefinitions()
	{
		var mail = new TagDefinitions("mail", new List<GroupDefinition> { TagDefinitions.AddrbookMailGroup });
		// Enabling btnAddrbook in the mail ribbon flips btnMailAddrbook in the explorer ribbon,
		// which shows that the two share state.
		mail.setEnabled("btnAddrbook", true);
		Assert.True(Explorer.getEnabled("btnMailAddrbook"));
		mail.setEnabled("btnAddrbook", false);
		Assert.False(Explorer.getEnabled("btnMailAddrbook"));
		Assert.True(Explorer.getVisible("btnMailAddrbook"));

		Assert.Equal("Address book", Explorer.getScreenTip("btnMailAddrbook"));
		Assert.Equal("View the help of this addin.", Explorer.getSuperTip("btnHelp"));
		Assert.Equal("actionHelp", Explorer.btnFunction("btnHelp"));
		Assert.Equal("Other", Explorer.getGroupText("groupAbout"));
		Assert.True(Explorer.getGroupVisible("groupAbout"));
		Assert.NotNull(Explorer.getBitmap("btnHelp"));
	}

	[Fact]
	public void UnknownIds_AnswerNullFalseOrEmpty()
	{
		// Setting an unknown id must not throw.
		Explorer.setVisible("nope", false);
		Assert.Null(Explorer.getScreenTip("nope"));
		Assert.Null(Explorer.getSuperTip("nope"));
		Assert.Null(Explorer.btnFunction("nope"));
		Assert.Null(Explorer.getBitmap("nope"));
		Assert.False(Explorer.getVisible("nope"));
		Assert.False(Explorer.getEnabled("nope"));
		Assert.Equal("", Explorer.getGroupText("nope"));
		Assert.False(Explorer.getGroupVisible("nope"));
		Assert.Throws<ArgumentException>(() => new TagDefinitions("twice", new List<GroupDefinition> { TagDefinitions.AboutGroup, TagDefinitions.AboutGroup }));
	}
}

public class AddressBookTests
{
	[Fact]
	public void ContactClipboard_AddAndClear_RaiseTheChangeEvent()
	{
		// Reset both first and last so that no singleton state passes between tests.
		ContactClipboard.ResetInstance();
		ContactClipboard clipboard = ContactClipboard.Instance();
		Assert.Same(clipboard, ContactClipboard.Instance());
		int changes = 0;
		clipboard.OnChangedClipboard += (s, e) => { Assert.Same(clipboard, e.Clipboard); changes++; };
		clipboard.Add(new AbTreeNodeProperty());
		Assert.Single(clipboard.SelectedItems);
		clipboard.AbNode = new AbMembersNode();
		clipboard.IsCutting = true;
		clipboard.Clear();
		Assert.Empty(clipboard.SelectedItems);
		Assert.Null(clipboard.AbNode);
		Assert.False(clipboard.IsCutting);
		// Only Add and Clear raise the event; setting AbNode and IsCutting does not.
		Assert.Equal(2, changes);
		ContactClipboard.ResetInstance();
		Assert.NotSame(clipboard, ContactClipboard.Instance());
	}

	static AbMembersNode Node(string text, int members, params TreeNode[] children)
	{
		var node = new AbMembersNode { Text = text, TotalMemberCount = members };
		node.Nodes.AddRange(children);
		return node;
	}

	/// <summary>
	/// Starts from no node, index -1 and first false. It records the node text plus the index for
	/// each step until GetNextIndex returns false.
	/// </summary>
	static List<string> Walk(FinderIndexManager finder)
	{
		var seen = new List<string>();
		TreeNode node = null;
		int index = -1;
		bool first = false;
		while (finder.GetNextIndex(ref node, ref index, ref first))
		{
			seen.Add(node.Text + index);
		}
		return seen;
	}

	[Fact]
	public void Finder_VisitsEveryMemberOnce_AndARotationStopsAtTheStart()
	{
		// In depth-first order the members are A0 A1 B0 B1 D0 C0. Starting at A1, the walk yields
		// everything after it. After a rotation back to A, the walk yields only A0 and stops at
		// the start.
		AbMembersNode top = Node("A", 2, Node("B", 2, Node("D", 1)), Node("C", 1));
		var finder = new FinderIndexManager(top, 1);
		Assert.Equal(new[] { "B0", "B1", "D0", "C0" }, Walk(finder));
		TreeNode current = null;
		finder.FindingNodeChange += (s, e) => current = e.CurrentNode;
		Assert.True(finder.SetRotateIndex());
		Assert.Same(top, current);
		Assert.Equal(new[] { "A0" }, Walk(finder));

		var fromFirst = new FinderIndexManager(top, 0);
		Assert.Equal(new[] { "A1", "B0", "B1", "D0", "C0" }, Walk(fromFirst));
		// Starting at A0 leaves nothing before the start, so there is nothing to rotate to.
		Assert.False(fromFirst.SetRotateIndex());
	}

	/// <summary>
	/// A bare concrete wrapper whose overrides do nothing, so only the base class behaviour is
	/// tested.
	/// </summary>
	class MemberList : ListViewWrapper
	{
		public MemberList(BizLogic logic, ListView view) : base(logic, view, 100) {}
		internal override void OnItemDrag(AbMembersNode node, object item) {}
		internal override void ClearItems() {}
		protected override ListViewItem GetItem(int index) { return null; }
		internal override void ClearSelectedItems() {}
		internal override void SelectAll() {}
		internal override void OnColumnClick(object sender, ColumnClickEventArgs e) {}
		internal override void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) {}
		internal override void EnsureVisible(int index) {}
		internal override void ReSort() {}
	}

	[Fact]
	public void ListViewWrapper_ColumnsSizeSelectionAndNestedUpdates()
	{
		// Only the local settings are set up, read from a missing file, so Data is a fresh
		// default.
		var logic = new AddinLogic { localSettings = new LocalSettings(Path.Combine(Temp.Dir(), "LocalSettings.xml")) };
		logic.localSettings.Read();
		var view = new ListView();
		view.CreateControl();
		var list = new MemberList(logic, view);
		logic.localSettings.Data.AddrbookOption.AddrbookColumns.Add(new ColumnLayout(true, "Company", null));
		logic.localSettings.Data.AddrbookOption.AddrbookColumns.Add(new ColumnLayout(false, "Name", null));
		list.SetListViewColumns();
		// A column whose first argument is false is left out.
		Assert.Equal(new[] { "Company" }, view.Columns.Cast<ColumnHeader>().Select(c => c.Text));
		logic.localSettings.Data.AddrbookOption.AddrbookColumns.Clear();
		list.SetListViewColumns();
		// An empty column list falls back to the four default titles.
		Assert.Equal(BizLogic.AddrbookColumnsOriginal.Select(c => c.BaseTitle), view.Columns.Cast<ColumnHeader>().Select(c => c.Text));

		view.Items.AddRange(new[] { new ListViewItem("a"), new ListViewItem("b"), new ListViewItem("c") });
		// With nothing selected the top index is -1; selecting item 1 makes it both the top and
		// the last index.
		Assert.Equal(-1, list.listViewTopIndex());
		list.SetSelectedIndicies(1);
		Assert.Equal(1, list.listViewTopIndex());
		Assert.Equal(1, list.listViewLastIndex());

		list.SetMembers(new AbMembersNode { TotalMemberCount = 5 });
		list.UpdateSize();
		Assert.Equal(5, view.VirtualListSize);
		// A plain TreeNode has no member count, so the virtual size drops to 0.
		list.SetMembers(new TreeNode());
		list.UpdateSize();
		Assert.Equal(0, view.VirtualListSize);

		list.BeginUpdate();
		list.BeginUpdate();
		list.EndUpdate();
		Assert.True(list.IsUpdating());
		list.EndUpdate();
		list.EndUpdate();
		Assert.False(list.IsUpdating());
		list.BeginUpdate();
		// The extra EndUpdate did not push the count below zero; otherwise this single BeginUpdate
		// would not count as updating.
		Assert.True(list.IsUpdating());
	}
}

public class AddinLogicTests
{
	[Fact]
	public void StartAndStop_WriteTheLogAndSettings_AndTranslateUnderJapanese()
	{
		string dir = Temp.Dir();
		string folder = Path.Combine(dir, "SsAddin");
		string appData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
		try
		{
			// On Unix, .NET takes the ApplicationData folder from XDG_CONFIG_HOME, so Start works
			// under dir/SsAddin.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
			var logic = new AddinLogic();
			logic.Start();
			Assert.Equal("名前", logic.tr(BizLogic.AddrbookColumnsOriginal[0].BaseTitle));
			Assert.Equal(5, logic.Ribbons.Count);
			// The first button of each of the five ribbons answers with the Address book tip.
			Assert.All(logic.Ribbons, r => Assert.Equal("Address book", r.getScreenTip(r.Groups.Values.First().Buttons.Keys.First())));
			Assert.False(logic.GlobalSettings.Locked);
			logic.Stop();

			string log = Path.Combine(folder, "SsAddin.log");
			Assert.Contains(File.ReadAllLines(log), l => l.EndsWith("add-in started"));
			// The final line, written by Stop, ends up in a .last file beside the log.
			Assert.EndsWith("add-in stopped", File.ReadAllText(log + ".last").Trim());
			Assert.True(File.Exists(Path.Combine(folder, "GlobalSettings.xml")));
			var local = new LocalSettings(Path.Combine(folder, "LocalSettings.xml"));
			Assert.True(local.Read());
			local.Data.AddrbookOption.UseExtendTemplate = true;
			local.Write();

			Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
			logic = new AddinLogic();
			logic.Start();
			Assert.Equal("Name", logic.tr("Name"));
			// The second Start is expected to come back with UseExtendTemplate false and the four
			// default columns, even though true was just written to the file.
			Assert.False(logic.localSettings.Data.AddrbookOption.UseExtendTemplate);
			Assert.Equal(4, logic.localSettings.Data.AddrbookOption.AddrbookColumns.Count);
			logic.Stop();
		}
		finally
		{
			Thread.CurrentThread.CurrentUICulture = culture;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
		}
	}
}
