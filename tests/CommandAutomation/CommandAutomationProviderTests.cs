using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using CommandAutomation;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;
using Ixveno.Tests.Settings;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Settings;

namespace Ixveno.Tests.CommandAutomation;

/// <summary>
/// The program's one provider (Instance) and its "Ixveno" pipe. ProcessCommands reads Owner, a WPF
/// type, so it cannot run on Linux: the tests read the queue it would run, and run the handlers it
/// calls that name no WPF type.
/// </summary>
[Collection(TemporaryAppData.Collection)]
public class CommandAutomationProviderTests
{
    private readonly CommandAutomationProvider _provider = CommandAutomationProvider.Instance;

    // The pipe's name is fixed: its socket goes into a temporary folder of this test run alone.
    [ModuleInitializer]
    internal static void UseOwnPipeFolder() =>
        Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateTempSubdirectory("ixveno-pipes-").FullName);

    public CommandAutomationProviderTests()
    {
        Queue.Clear();
        _provider.CloseApplicationDelegate = restart => { };
    }

    private List<Command> Queue => (List<Command>)typeof(CommandAutomationProvider)
        .GetField("m_Commands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_provider);

    // Runs a handler as ProcessCommands does; the restart that follows licenseactivation names WPF,
    // which is absent on Linux.
    private void Run(string handler, params object[] arguments)
    {
        try
        {
            typeof(CommandAutomationProvider).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_provider, arguments);
        }
        catch (TargetInvocationException e) when (e.InnerException is FileNotFoundException)
        {
        }
    }

    [Theory]
    [InlineData("ixveno://quit", typeof(Quit))]
    [InlineData("IXVENO://Restart/", typeof(Restart))]
    [InlineData("ixveno://crash", typeof(SentryCrash))]
    [InlineData("ixveno://exception", typeof(SentryException))]
    [InlineData("ixveno://debug", typeof(EnableDebugLogging))]
    [InlineData("ixveno://show", typeof(ShowWindow))]
    [InlineData("ixveno://deactivate", typeof(DeactivateLicense))]
    [InlineData("ixveno://update", typeof(Update))]
    public void EachCommandNameIsQueuedAsItsCommand(string arguments, Type command)
    {
        _provider.AddCommands(arguments);

        Assert.IsType(command, Assert.Single(Queue));
    }

    [Fact]
    public void QueryValuesAreReadWithAndWithoutTheSlash()
    {
        _provider.AddCommands("ixveno://activate-trial?email=a%40example.com");
        _provider.AddCommands("ixveno://activate-trial/?email=b%40example.com");
        _provider.AddCommands("ixveno://activate?key=ABCD-1234");
        _provider.AddCommands("ixveno://add-workspace?path=%2Fmedia%2Fa");
        _provider.AddCommands("ixveno://remove-workspace/?path=/media/b");
        _provider.AddCommands("ixveno://disable-workspace?path=/media/c");
        _provider.AddCommands("ixveno://licenseactivation/?mode=local&ipAddress=localhost&port=4000");

        Assert.Collection(Queue,
            c => Assert.Equal("a@example.com", Assert.IsType<ActivateTrial>(c).email),
            c => Assert.Equal("b@example.com", Assert.IsType<ActivateTrial>(c).email),
            c => Assert.Equal("ABCD-1234", Assert.IsType<ActivateLicense>(c).key),
            c => Assert.Equal("/media/a", Assert.IsType<AddWorkspace>(c).path),
            c => Assert.Equal("/media/b", Assert.IsType<RemoveWorkspace>(c).path),
            c => Assert.Equal("/media/c", Assert.IsType<DisableWorkspace>(c).path),
            c => Assert.Equal(("local", "localhost", "4000"), (((LicenseActivation)c).mode, ((LicenseActivation)c).ipAddress, ((LicenseActivation)c).port)));
    }

    [Fact]
    public void OtherSchemesAndUnknownCommandsQueueNothing()
    {
        _provider.AddCommands("restart");
        _provider.AddCommands("ixveno://reboot");

        Assert.Empty(Queue);
    }

    [Fact]
    public void ActionsJsonQueuesItsSupportedNamesFirst()
    {
        _provider.AddCommands("ixveno://update");
        string json = "[{\"restart\":{}},{\"QUIT\":{}},{\"crash\":{}},{\"exception\":{}},{\"debug\":{}},{\"show\":{\"note\":\"say %22hi%22\"}},{\"activate-trial\":{}},{\"update\":{}}]";
        _provider.AddCommands("ixveno://actions?json=" + HttpUtility.UrlEncode(json));

        Assert.Equal(new[] { typeof(Restart), typeof(Quit), typeof(SentryCrash), typeof(SentryException), typeof(EnableDebugLogging), typeof(ShowWindow), typeof(ActivateTrial), typeof(Update) },
            Queue.Select(c => c.GetType()));
    }

    [Fact]
    public void BadActionsJsonKeepsTheCommandsQueuedBefore()
    {
        _provider.AddCommands("ixveno://quit");
        _provider.AddCommands("ixveno://actions?json=%5Bnot-json");
        _provider.AddCommands("ixveno://show");

        Assert.Equal(new[] { typeof(Quit), typeof(ShowWindow) }, Queue.Select(c => c.GetType()));
    }

    [Fact]
    public void LicenseActivationSetsTheLocalServerAndRemoteDeletesIt()
    {
        var license = SettingProvider.Instance.GetSetting("License");
        _provider.AddCommands("ixveno://licenseactivation?mode=local&ipAddress=localhost&port=4000");
        _provider.AddCommands("ixveno://licenseactivation?mode=Remote");

        Run("LicenseActivation", Queue[0]);
        Assert.Equal(LicenseActivationMode.SelfHostedLicenseServer, license.GetValue<LicenseActivationMode>("Type"));
        Assert.Equal("localhost", license.GetValue<string>("LocalServerAddress"));
        Assert.Equal((ushort)4000, license.GetValue<ushort>("LocalServerPort"));

        Run("LicenseActivation", Queue[1]);
        Assert.Equal(LicenseActivationMode.BasicAutomatic, license.GetValue<LicenseActivationMode>("Type"));
        Assert.True(SettingProvider.Instance.RemoteActivation);
        Assert.Equal((ushort)0, license.GetValue<ushort>("LocalServerPort"));
    }

    [Fact]
    public void LicenseActivationWithABadPortWritesNothing()
    {
        _provider.AddCommands("ixveno://licenseactivation?mode=local&ipAddress=localhost&port=70000");

        Run("LicenseActivation", Queue[0]);
        Assert.True(SettingProvider.Instance.RemoteActivation);
    }

    [Fact]
    public void DebugTurnsOnDebugLoggingAndItsSetting()
    {
        var root = ((Hierarchy)LogManager.GetRepository()).Root;
        var level = root.Level;
        root.Level = Level.Info;

        Run("SetDebugLoggingEnabled");
        Assert.Equal(Level.Debug, root.Level);
        Assert.True(SettingProvider.Instance.GetSetting("DebugLoggingEnabled").GetValue<bool>());

        root.Level = level;
        SettingProvider.Instance.GetSetting("DebugLoggingEnabled").DeleteValue();
    }

    [Fact]
    public void LicenceUpdateAndWorkspaceCommandsReachTheirDelegates()
    {
        var calls = new List<string>();
        _provider.ActivateLicenseDelegate = key => { calls.Add("activate " + key); return Task.FromResult(true); };
        _provider.DeactivateLicenseDelegate = () => { calls.Add("deactivate"); return Task.FromResult(true); };
        _provider.UpdateDelegate = () => calls.Add("update");
        _provider.AddWorkspaceDelegate = path => calls.Add("add " + path);
        _provider.RemoveWorkspaceDelegate = path => calls.Add("remove " + path);
        _provider.DisableWorkspaceDelegate = path => calls.Add("disable " + path);

        Run("ActivateLicense", new ActivateLicense { key = "K" });
        Run("DeactivateLicense");
        Run("Update");
        Run("AddWorkspace", new AddWorkspace { path = "a" });
        Run("RemoveWorkspace", new RemoveWorkspace { path = "b" });
        Run("DisableWorkspace", new DisableWorkspace { path = "c" });

        Assert.Equal(new[] { "activate K", "deactivate", "update", "add a", "remove b", "disable c" }, calls);
    }

    [Fact]
    public void SendArgumentsToRunningInstanceReachesTheRunningProvider()
    {
        // On Windows the provider runs the command at once, through the delegate.
        string activated = null;
        _provider.ActivateLicenseDelegate = key => Task.FromResult((activated = key) != null);

        CommandAutomationProvider.SendArgumentsToRunningInstance("ixveno://activate?key=PIPED");

        Assert.True(SpinWait.SpinUntil(() =>
        {
            lock (Queue)
            {
                return activated == "PIPED" || Queue.OfType<ActivateLicense>().Any(c => c.key == "PIPED");
            }
        }, 10000));
    }
}
