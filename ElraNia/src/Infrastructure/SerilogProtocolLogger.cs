/*
 * Writes each protocol line to Serilog at Debug level, tagged with the message id, and masks
 * credentials along the way. The _inAuthentication flag links LogClient and LogServer, so masking
 * depends on the calls arriving in exchange order.
 */
using System;
using System.Text;
using MailKit;
using Serilog;

namespace ElraNia.Infrastructure;

public class SerilogProtocolLogger : IProtocolLogger {
    private readonly string _messageId;
    private bool _inAuthentication;

    public IAuthenticationSecretDetector AuthenticationSecretDetector { get; set; }

    public SerilogProtocolLogger(string messageId)
    {
        _messageId = messageId;
    }

    public void Dispose()
    {
        // Nothing to dispose
    }

    public void LogConnect(Uri uri) 
    {
        Log.Debug("[Message {messageId}] Connected to {Uri}", _messageId, uri);
    }

    public void LogClient(byte[] buffer, int offset, int count) 
    {
        var command = Encoding.UTF8.GetString(buffer, offset, count).Trim();
        // "AUTH PLAIN <data>" is logged as "AUTH PLAIN ********". "AUTH LOGIN" has only two parts,
        // so it stays as is, but the client lines after it are masked.
        if (command.StartsWith("AUTH ", StringComparison.OrdinalIgnoreCase))
        {
            _inAuthentication = true;
            var parts = command.Split(' ');
            if (parts.Length > 2)
                command = parts[0] + " " + parts[1] + " ********";
        }
        else if (_inAuthentication)
        {
            command = "********";
        }
        Log.Debug("[Message {messageId}] C: {command}", _messageId, command);
    }

    public void LogServer(byte[] buffer, int offset, int count) 
    {
        var serverResponse = Encoding.UTF8.GetString(buffer, offset, count).Trim();
        // SMTP uses 334 for AUTH continuations. Any other reply ends authentication, and client
        // logging shows plain lines again.
        if (_inAuthentication && !serverResponse.StartsWith("334", StringComparison.Ordinal))
            _inAuthentication = false;
        Log.Debug("[Message {messageId}] S: {serverResponse}", _messageId, serverResponse);
    }
}
