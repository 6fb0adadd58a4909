/*
 * xUnit tests for the Seal library. They cover the file log adapters with their trimming, tail
 * reading and last-line keeping, and the level filter in SscLogger. They also cover the XML phrase
 * translator with its groups, merging and form translation, and the cache index's record round
 * trip. Temp gives each caller a new folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Seal.Slogger;
using Seal.STranslator;
using SsAddin;
using Xunit;

static class Temp
{
	public static string Dir()
	{
		// The GUID in N format is 32 hex digits, which keeps folders apart; the folders are not
		// removed.
		string dir = Path.Combine(Path.GetTempPath(), "sstests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}
}

public class LogTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder.
	/// </summary>
	readonly string Dir = Temp.Dir();

	[Fact]
	public void LimitLogFile_TrimsFromLimitToTheNextLineOnceMaxIsReached()
	{
		string file = Path.Combine(Dir, "limit.log");
		var log = new SscLimitLogFileAdapter(file, 200, 400);
		for (int i = 0; i < 30; i++)
		{
			// put works here without an explicit open. Each line is over 100 bytes, so thirty
			// lines must have gone through trimming to stay near 400.
			Assert.True(log.put($"message {i:00}"));
		}
		string[] lines = File.ReadAllLines(file);
		// The file may pass 400 bytes by at most one line and its newline.
		Assert.True(new FileInfo(file).Length < 400 + lines[0].Length + 1);
		Assert.All(lines, l => Assert.Matches(@"^\d{4}/\d\d/\d\d [\d:.]+ LOGLEVEL_ALWAYS SealTests::LimitLogFile_\w+\(\d+\) message \d\d$", l));
		// The kept lines are the newest run, ending at 29, so trimming drops whole lines from the
		// front; three kept lines would be 27, 28 and 29.
		Assert.Equal(Enumerable.Range(30 - lines.Length, lines.Length), lines.Select(l => int.Parse(l.Substring(l.Length - 2))));
		Assert.InRange(lines.Length, 2, 29);

		// A failed copy at the trim (a full disk) keeps the log and its writer.
		string full = Path.Combine(Dir, "full.log");
		var kept = new SscLimitLogFileAdapter(full, 100, 10000);
		kept.open();
		// Needs ln and /dev/full. The test expects each trim to copy through full.log.tmp, which
		// now fails with no space.
		System.Diagnostics.Process.Start("ln", $"-s /dev/full {full}.tmp").WaitForExit();
		for (int i = 0; i < 150; i++)
		{
			kept.put($"message {i:00}");
		}
		Assert.True(kept.put("after"));
		kept.close();
		Assert.Equal(151, File.ReadAllLines(full).Length);
	}

	[Fact]
	public void KeepLast_HoldsTheLatestLine_AndANewAdapterReadsIt()
	{
		string file = Path.Combine(Dir, "keep.log");
		var log = new SscKeepLastLimitLogFileAdapter(file, 1000, 2000);
		log.put("first");
		log.put("second");
		// lastLine is the full formatted line and matches the file's last line. A new adapter on
		// the same file reads it back, and with no file it is null.
		Assert.EndsWith("second", log.lastLine());
		Assert.Equal(File.ReadAllLines(file).Last(), log.lastLine());
		Assert.Equal(log.lastLine(), new SscKeepLastLimitLogFileAdapter(file, 1000, 2000).lastLine());
		Assert.Null(new SscKeepLastLimitLogFileAdapter(Path.Combine(Dir, "none.log"), 1000, 2000).lastLine());

		long top = -1;
		// tail_lines succeeds with no cache and does not change the kept last line.
		Assert.True(log.tail_lines(2, null, -1, ref top));
		Assert.EndsWith("second", log.lastLine());
		Assert.EndsWith("second", new SscKeepLastLimitLogFileAdapter(file, 1000, 2000).lastLine());
	}

	[Fact]
	public void TailLines_OnALogThatIsNotOpen_ReturnsItsLastLines()
	{
		string file = Path.Combine(Dir, "tail.log");
		var log = new SscLogFileAdapter(file);
		Assert.True(log.open());
		for (int i = 1; i <= 5; i++)
		{
			log.put($"line {i}");
		}
		log.close();

		var cache = new List<string>();
		long top = -1;
		Assert.True(log.tail_lines(3, cache, -1, ref top));
		Assert.False(log.opened());
		Assert.EndsWith("line 3", cache[0]);
		Assert.EndsWith("line 5", cache[2]);
		// top is the offset of the first returned line. For this ASCII text the character index
		// equals the byte offset.
		Assert.Equal(File.ReadAllText(file).IndexOf(cache[0]), top);
		Assert.Equal(5, log.getLineCount());

		cache.Clear();
		Assert.True(log.tail_lines(10, cache, -1, ref top));
		Assert.EndsWith("line 1", cache[0]);
		// Asking for more lines than the file has returns all five lines and a top of 0.
		Assert.Equal(0, top);

		Assert.False(new SscLogFileAdapter(Path.Combine(Dir, "missing", "x.log")).tail_lines(3, cache, -1, ref top));
	}

	[Fact]
	public void Logger_WritesItsOwnLevel_AndDropsALevelAboveIt()
	{
		string file = Path.Combine(Dir, "logger.log");
		var log = new SscLogFileAdapter(file);
		log.open();
		var logger = new SscLogger(log, ELogLevel.LOGLEVEL_TRACE);
		Assert.True(logger.traceLog("kept"));
		Assert.False(logger.debugLog("dropped"));
		log.close();
		// debugLog returned false without writing, so the file holds only the trace line.
		Assert.Matches(@" LOGLEVEL_TRACE SealTests::Logger_\w+\(\d+\) kept$", Assert.Single(File.ReadAllLines(file)));
	}
}

public class TranslatorTests
{
	readonly string Dir = Temp.Dir();

	static string Group(string name, params string[] pairs)
	{
		// Each name=text pair becomes a Source and a Dest with lang 2.
		return $"<Group name=\"{name}\">" + string.Concat(pairs.Select(p => p.Split('=')).Select(kv =>
			$"<String><Source>{kv[0]}</Source><Dest lang=\"2\">{kv[1]}</Dest></String>")) + "</Group>";
	}

	string Table(string name, params string[] groups)
	{
		string file = Path.Combine(Dir, name);
		File.WriteAllText(file, "<?xml version=\"1.0\" ?><XmlTranslator version=\"1\">" + string.Concat(groups) + "</XmlTranslator>");
		return file;
	}

	[Fact]
	public void Tr_UsesGeneral_ACurrentGroupOverridesIt_AndGroupsNest()
	{
		// The verbatim string keeps a literal backslash-n, which tr turns into
		// Environment.NewLine.
		string file = Table("t.xml", Group("General", "File=Datei", @"Two=one\ntwo"), Group("Menu", "File=Menü-Datei"));
		var t = new XmlTranslator(new StreamReader(file));
		Assert.Equal("Datei", t.tr("File"));
		Assert.Equal("one" + Environment.NewLine + "two", t.tr("Two"));
		Assert.Equal("Other", t.tr("Other"));
		t.beginGroup("Menu");
		Assert.Equal("Menü-Datei", t.tr("File"));
		t.beginGroup("Unknown");
		Assert.Equal("Menü-Datei", t.tr("File"));
		t.endGroup();
		// Entering an unknown group keeps the Menu translation. One endGroup more than beginGroup
		// is harmless.
		Assert.Equal("Menü-Datei", t.tr("File"));
		t.endGroup();
		t.endGroup();
		Assert.Equal("Datei", t.tr("File"));

		Assert.Throws<KeyNotFoundException>(() => new XmlTranslator(Table("no-general.xml", Group("Menu", "File=X"))));
	}

	[Fact]
	public void IncludeAndAppend_MergeWithTheLaterTableWinning()
	{
		var t = new XmlTranslator(Table("a.xml", Group("General", "File=A", "Keep=K")));
		// Include merges the tables: the later one wins for File, Keep is kept and New is added.
		Assert.True(t.Include(Table("b.xml", Group("General", "File=B", "New=N"))));
		Assert.Equal("B", t.tr("File"));
		Assert.Equal("K", t.tr("Keep"));
		Assert.Equal("N", t.tr("New"));
		Assert.True(t.Include(new StreamReader(Table("c.xml", Group("General", "File=C")))));
		Assert.Equal("C", t.tr("File"));
		// A missing file throws rather than returning false.
		Assert.ThrowsAny<Exception>(() => t.Include(Path.Combine(Dir, "missing.xml")));

		// Malformed text gives false, and well-formed text merges like Include.
		Assert.False(t.Append("<XmlTranslator><Group"));
		Assert.True(t.Append(File.ReadAllText(Table("d.xml", Group("General", "File=D")))));
		Assert.Equal("D", t.tr("File"));
		Assert.Equal("N", t.tr("New"));
	}

	[Fact]
	public void TrControls_TranslatesFormMenusContextMenuTabsAndComboItems()
	{
		var t = new XmlTranslator(Table("ui.xml", Group("General", "File=Datei", "Open=Öffnen", "Tab=Reiter")));
		using (var form = new Form { Text = "File" })
		{
			var menu = new MenuStrip();
			var file = new ToolStripMenuItem("File");
			file.DropDownItems.Add("Open");
			menu.Items.Add(file);
			form.MainMenuStrip = menu;
			form.Controls.Add(menu);
			var button = new Button { Text = "Open", ContextMenuStrip = new ContextMenuStrip() };
			button.ContextMenuStrip.Items.Add("File");
			form.Controls.Add(button);
			var tabs = new TabControl();
			tabs.TabPages.Add(new TabPage("Tab"));
			form.Controls.Add(tabs);
			var combo = new ComboBox();
			combo.Items.AddRange(new object[] { "File", "Other" });
			form.Controls.Add(combo);

			t.tr_controls(form);

			Assert.Equal("Datei", form.Text);
			Assert.Equal("Datei", file.Text);
			Assert.Equal("Öffnen", file.DropDownItems[0].Text);
			Assert.Equal("Öffnen", button.Text);
			Assert.Equal("Datei", button.ContextMenuStrip.Items[0].Text);
			Assert.Equal("Reiter", tabs.TabPages[0].Text);
			// Every kind of control text is translated, and text with no entry stays as it is.
			Assert.Equal(new object[] { "Datei", "Other" }, combo.Items.Cast<object>());
		}
	}

	[Fact]
	public void PresetAssemblyTransfer_AppendsAnEmbeddedTableOnce()
	{
		var t = new XmlTranslator(Table("p.xml", Group("General", "File=Datei")));
		bool attached = false;
		t.PresetAssemblyTransfer("NoSuchAssembly", "SsAddin.Resources.Japanese.xml", ref attached);
		Assert.False(attached);
		t.PresetAssemblyTransfer("SsAddin", "SsAddin.Resources.Japanese.xml", ref attached);
		Assert.True(attached);
		Assert.Equal("名前", t.tr("Name"));
		// The embedded table is added to the existing one, so File still translates.
		Assert.Equal("Datei", t.tr("File"));
	}
}

public class CacheIndexTests
{
	[Fact]
	public void Records_AreWrittenAndReadBack()
	{
		var index = new CacheIndex(Path.Combine(Temp.Dir(), "cache.idx"));
		index.Write(new List<CacheIndexRecord> { new CacheIndexRecord(3, 10), new CacheIndexRecord(5, 11) });
		List<CacheIndexRecord> records = index.Read();
		// The records come back in the order they were written.
		Assert.Equal(new[] { "3:10", "5:11" }, records.Select(r => $"{r.PropertyIndex}:{r.RecordNo}"));
	}
}
