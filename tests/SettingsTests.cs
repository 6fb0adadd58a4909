/*
 * Tests for three pieces of the settings code: local settings, global settings and the settings
 * updater. Each settings test writes XML into a temporary directory, then loads it into a fresh
 * instance to check what was actually stored. The licence tests also check when
 * `UpdateLicenseSettings` writes the file and when it leaves the file alone. The updater tests run
 * it against two kinds of server: a copy of the global settings reached through a file URI, and a
 * TCP listener that never answers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Seal.DesignPattern;
using Seal.Net;
using SsAddin;
using SsAddin.Settings;
using SsOutlook;
using SsSettings;
using Xunit;

public class LocalSettingsTests
{
	/// <summary>
	/// The assertion that the file does not exist after the run-type 3 update needs `File1` to be
	/// absent when that test starts.
	/// </summary>
	readonly string File1 = Path.Combine(Temp.Dir(), "LocalSettings.xml");

	[Fact]
	public void Write_IsReadBack_AndCheckRepairsAMissingOption()
	{
		var settings = new LocalSettings(File1);
		Assert.True(settings.Read());
		settings.Data.AddrbookOption.AddrbookColumns.Add(new ColumnLayout(false, "Company", "Firma"));
		settings.Data.AddrbookOption.AddrbookFax = new SerializableColor(Color.Red);
		settings.Data.AddressbookWindow.VSplitterDistance = 120;
		string message = "none";
		// `message` starts as "none", so a null value afterwards proves the handler ran and that a
		// successful write reports no message.
		settings.OnAfterWrite += (s, e) => message = e.Message;
		Assert.True(settings.Write());
		Assert.Null(message);

		var read = new LocalSettings(File1);
		Assert.True(read.Read());
		ColumnLayout column = Assert.Single(read.Data.AddrbookOption.AddrbookColumns);
		Assert.False(column.Enabled);
		Assert.Equal("Company", column.BaseTitle);
		// "Firma" was passed as the language title but reads back as null, so only the base title
		// and the enabled flag are stored.
		Assert.Null(column.LanguageTitle);
		Assert.Equal(Color.Red.ToArgb(), read.Data.AddrbookOption.AddrbookFax.Value.ToArgb());
		// The distribution-list colour was never set, so it reads back as its default of
		// Firebrick.
		Assert.Equal(Color.Firebrick.ToArgb(), read.Data.AddrbookOption.AddrbookDistList.Value.ToArgb());
		Assert.Equal(120, read.Data.AddressbookWindow.VSplitterDistance);

		// Clearing the whole option shows that `Check` rebuilds a missing section and reports
		// success.
		read.Data.AddrbookOption = null;
		Assert.True(read.Check());
		Assert.NotNull(read.Data.AddrbookOption);
	}

	[Fact]
	public void Write_FillsEmptyColumnsWithTheDefaults_AndReportsAFailure()
	{
		var settings = new LocalSettings(File1);
		settings.Read();
		Assert.True(settings.Write());
		var read = new LocalSettings(File1);
		read.Read();
		// No columns were added, so the written file holds the default column list, compared by
		// base title in order.
		Assert.Equal(BizLogic.AddrbookColumnsOriginal.Select(c => c.BaseTitle), read.Data.AddrbookOption.AddrbookColumns.Select(c => c.BaseTitle));

		// The "missing" directory is never created, so writing into it must fail.
		var broken = new LocalSettings(Path.Combine(Temp.Dir(), "missing", "LocalSettings.xml"));
		broken.Read();
		string message = null;
		broken.OnAfterWrite += (s, e) => message = e.Message;
		Assert.False(broken.Write());
		Assert.False(string.IsNullOrEmpty(message));
		Assert.Equal(broken.ErrorMessage, message);
	}

	[Fact]
	public void UpdateLicenseSettings_DropsTheExtendedTemplateBelowRunType3()
	{
		var settings = new LocalSettings(File1);
		settings.Read();
		settings.Data.AddrbookOption.UseExtendTemplate = true;
		// With run type 3 the extended template stays enabled and nothing is written, which is why
		// the file is still absent.
		Assert.True(settings.UpdateLicenseSettings(new LicenseInfo { RunType = (ERunType)3 }));
		Assert.True(settings.Data.AddrbookOption.UseExtendTemplate);
		Assert.False(File.Exists(File1));

		// A default `LicenseInfo` turns the template off and this time writes the file.
		Assert.True(settings.UpdateLicenseSettings(new LicenseInfo()));
		Assert.False(settings.Data.AddrbookOption.UseExtendTemplate);
		Assert.True(File.Exists(File1));
	}
}

public class GlobalSettingsTests
{
	[Fact]
	public void Locked_FollowsTheLicence_AndAStaleLockIsClearedAndWritten()
	{
		string file = Path.Combine(Temp.Dir(), "GlobalSettings.xml");
		var settings = new GlobalSettings(file);
		// Before `Read` there is no data, and `Locked` reports false.
		Assert.False(settings.Locked);
		settings.Read();
		settings.Data.SettingLock.Lockable = true;
		settings.Data.SettingLock.Locked = true;
		int writes = 0;
		settings.OnAfterWrite += (s, e) => writes++;

		// A master licence keeps the settings unlocked even when the licence asks for a setting
		// lock.
		Assert.True(settings.UpdateLicenseSettings(new LicenseInfo { Master = true, Enabled = true, SettingLock = true }));
		Assert.False(settings.Locked);
		// A non-master licence with the setting lock enabled locks the settings, and neither of
		// these two calls writes anything.
		Assert.True(settings.UpdateLicenseSettings(new LicenseInfo { Enabled = true, SettingLock = true }));
		Assert.True(settings.Locked);
		Assert.Equal(0, writes);
		Assert.False(File.Exists(file));

		// An empty licence clears both lock flags and writes exactly once, and reading the file
		// back confirms both flags are false.
		Assert.True(settings.UpdateLicenseSettings(new LicenseInfo()));
		Assert.False(settings.Locked);
		Assert.Equal(1, writes);
		var read = new GlobalSettings(file);
		read.Read();
		Assert.False(read.Data.SettingLock.Lockable);
		Assert.False(read.Data.SettingLock.Locked);
	}
}

public class SettingsUpdaterTests
{
	readonly string Dir = Temp.Dir();

	/// <summary>
	/// The lock flags are set only in memory and are not written to disk.
	/// </summary>
	GlobalSettings Global(string name, bool locked)
	{
		var settings = new GlobalSettings(Path.Combine(Dir, name));
		settings.Read();
		settings.Data.SettingLock.Lockable = true;
		settings.Data.SettingLock.Locked = locked;
		return settings;
	}

	/// <summary>
	/// Writes `server.xml` to disk and returns its file URI, which the updater then uses as the
	/// server address.
	/// </summary>
	string ServerCopy(bool locked)
	{
		GlobalSettings server = Global("server.xml", locked);
		server.Write();
		return new Uri(Path.Combine(Dir, "server.xml")).AbsoluteUri;
	}

	static SettingsUpdater Updater(GlobalSettings settings, string url)
	{
		// Server answers come back on the UI thread's message loop, as in the host.
		SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
		return new SettingsUpdater(new AddinLogic { SettingsServerUrl = url }, settings);
	}

	static void AssertCompleted(SettingsUpdater updater, EWorkerResult result)
	{
		Assert.Equal(result, updater.WorkerResult);
		Assert.True(updater.Terminated);
		// A finished run must have processed its whole volume.
		Assert.Equal(updater.getTotalVolume(), updater.getProcessedVolume());
	}

	[Fact]
	public void NotLockable_SucceedsAtOnce()
	{
		// Settings that are not lockable succeed even with a null server address, so the server is
		// never contacted.
		var settings = new GlobalSettings(Path.Combine(Dir, "GlobalSettings.xml"));
		settings.Read();
		SettingsUpdater updater = Updater(settings, null);
		updater.run();
		AssertCompleted(updater, EWorkerResult.SUCCESS);
		Assert.False(updater.Updated);
	}

	[Fact]
	public void ServerCopyEqual_SucceedsWithoutUpdate()
	{
		// The server copy matches the local one, so there is no update and the local file is never
		// written.
		SettingsUpdater updater = Updater(Global("GlobalSettings.xml", false), ServerCopy(false));
		updater.run();
		AssertCompleted(updater, EWorkerResult.SUCCESS);
		Assert.False(updater.Updated);
		Assert.False(File.Exists(Path.Combine(Dir, "GlobalSettings.xml")));
	}

	[Fact]
	public void ServerCopyNewer_ReplacesTheLocalFile()
	{
		GlobalSettings settings = Global("GlobalSettings.xml", false);
		// The server copy is locked and the local one is not, so the local file is replaced byte
		// for byte and the settings become locked.
		SettingsUpdater updater = Updater(settings, ServerCopy(true));
		updater.run();
		AssertCompleted(updater, EWorkerResult.SUCCESS);
		Assert.True(updater.Updated);
		Assert.True(settings.Locked);
		Assert.Equal(File.ReadAllText(Path.Combine(Dir, "server.xml")), File.ReadAllText(Path.Combine(Dir, "GlobalSettings.xml")));
	}

	[Theory]
	[InlineData("missing.xml")]
	[InlineData(null)]
	public void MissingServerCopyOrAddress_EndsInError(string name)
	{
		// A null name gives a null address; a named file gives a URI to a file that does not
		// exist.
		string url = (null == name) ? null : new Uri(Path.Combine(Dir, name)).AbsoluteUri;
		SettingsUpdater updater = Updater(Global("GlobalSettings.xml", false), url);
		updater.run();
		Assert.Equal(EWorkerResult.ERROR, updater.WorkerResult);
		Assert.False(string.IsNullOrEmpty(updater.ErrorMessage));
		Assert.False(updater.Updated);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SilentServer_TimesOut_OrTheRunIsCanceled(bool cancel)
	{
		// Port 0 picks a free port, and the listener never accepts, so the request hangs.
		var server = new TcpListener(IPAddress.Loopback, 0);
		server.Start();
		try
		{
			SettingsUpdater updater = Updater(Global("GlobalSettings.xml", false), $"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/GlobalSettings.xml");
			var watch = System.Diagnostics.Stopwatch.StartNew();
			// The timer fires once after 500 ms, and only cancels the run when `cancel` is true.
			using (new System.Threading.Timer(_ => { if (cancel) updater.cancel(); }, null, 500, Timeout.Infinite))
			{
				updater.run();
			}
			Assert.Equal(cancel ? EWorkerResult.CANCELED : EWorkerResult.ABORTED, updater.WorkerResult);
			if (!cancel)
			{
				Assert.Equal("Update license timeouted.", updater.ErrorMessage);
				// Without cancelling, `run` blocks for more than ten seconds before giving up with
				// `ABORTED`.
				Assert.True(10 < watch.Elapsed.TotalSeconds);
			}
		}
		finally
		{
			server.Stop();
		}
	}
}
