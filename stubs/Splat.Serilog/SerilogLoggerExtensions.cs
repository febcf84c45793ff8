// Stand-in for Splat.Serilog (package not served): UseSerilogFullLogger registers a Splat log
// manager whose loggers write to a Serilog logger, with the calling type as SourceContext.

using System;
using Serilog.Events;

namespace Splat.Serilog;

public static class SerilogLoggerExtensions
{
    /// <summary>
    /// Sends everything logged through Splat (this.Log(), LogHost.Default) to <paramref name="actualLogger"/>.
    /// </summary>
    public static void UseSerilogFullLogger(this IMutableDependencyResolver instance, global::Serilog.ILogger actualLogger)
    {
        var manager = new FuncLogManager(type => new WrappingFullLogger(new SerilogLogger(actualLogger.ForContext(type), type)));
        instance.RegisterConstant<ILogManager>(manager);
        instance.RegisterConstant<ILogger>(new SerilogLogger(actualLogger, typeof(SerilogLogger)));
    }
}

/// <summary>A Splat logger that writes to a Serilog logger.</summary>
public sealed class SerilogLogger : ILogger
{
    private readonly global::Serilog.ILogger _logger;
    private readonly Type _type;

    public SerilogLogger(global::Serilog.ILogger logger, Type type)
    {
        _logger = logger;
        _type = type;
    }

    /// <summary>The lowest level the Serilog logger lets through.</summary>
    public LogLevel Level =>
        _logger.IsEnabled(LogEventLevel.Debug) ? LogLevel.Debug :
        _logger.IsEnabled(LogEventLevel.Information) ? LogLevel.Info :
        _logger.IsEnabled(LogEventLevel.Warning) ? LogLevel.Warn :
        _logger.IsEnabled(LogEventLevel.Error) ? LogLevel.Error : LogLevel.Fatal;

    public void Write(string message, LogLevel logLevel) =>
        _logger.Write(ToSerilog(logLevel), "{Message:l}", message);

    public void Write(Exception exception, string message, LogLevel logLevel) =>
        _logger.Write(ToSerilog(logLevel), exception, "{Message:l}", message);

    public void Write(string message, Type type, LogLevel logLevel) =>
        For(type).Write(ToSerilog(logLevel), "{Message:l}", message);

    public void Write(Exception exception, string message, Type type, LogLevel logLevel) =>
        For(type).Write(ToSerilog(logLevel), exception, "{Message:l}", message);

    private global::Serilog.ILogger For(Type type) => type == _type ? _logger : _logger.ForContext(type);

    private static LogEventLevel ToSerilog(LogLevel level) => level switch
    {
        LogLevel.Debug => LogEventLevel.Debug,
        LogLevel.Info => LogEventLevel.Information,
        LogLevel.Warn => LogEventLevel.Warning,
        LogLevel.Error => LogEventLevel.Error,
        _ => LogEventLevel.Fatal,
    };
}
