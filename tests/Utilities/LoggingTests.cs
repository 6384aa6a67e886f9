using FenleNex.Win.SharedDependencies.Utilities.Factories;
using log4net;
using log4net.Appender;
using log4net.Config;

namespace Ixveno.Tests.Utilities;

public class LoggingTests
{
    [Fact]
    public void LoggingLibraryWritesToTheNamedLog4NetLogger()
    {
        var appender = new MemoryAppender();
        BasicConfigurator.Configure(LogManager.GetRepository(typeof(LoggingLibraryFactory).Assembly), appender);

        LoggingLibraryFactory.GetLoggingLibrary("SFA").Warn("update feed unreachable");

        var logged = Assert.Single(appender.GetEvents(), e => e.LoggerName == "SFA");
        Assert.Equal("update feed unreachable", logged.RenderedMessage);
        Assert.Equal(log4net.Core.Level.Warn, logged.Level);
    }
}
