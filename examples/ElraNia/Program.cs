// Calls ElraNia as its COM hosts do: late-bound (IDispatch) calls on the registered component, or on the
// assembly where COM registration is not available (Mono). Queues one mail per address given (or two example
// mails) on the primary server, waits until each is sent or failed, prints the counts and stops the queues.
// Usage: ElraNiaExample <host> <port> [<to> ...]
using System;
using System.Linq;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("Usage: ElraNiaExample <host> <port> [<to> ...]");
            return 2;
        }

        System.Type type = null;
        try
        {
            type = System.Type.GetTypeFromProgID("ElraNia.WsSmtp");
        }
        catch (NotImplementedException)
        {
        }
        dynamic smtp = type != null ? Activator.CreateInstance(type) : Activator.CreateInstance("ElraNia", "ElraNia.WsSmtp").Unwrap();
        smtp.PrimaryMailServer = args[0];
        smtp.PrimaryMailPort = int.Parse(args[1]);
        smtp.PrimaryMailFrom = "example@example.test";

        var to = args.Length > 2 ? args.Skip(2).ToArray() : new[] { "first@example.test", "second@example.test" };
        for (var i = 0; i < to.Length; i++)
            smtp.AddMail(to[i], $"ElraNia example {i + 1}", $"Example mail {i + 1} of {to.Length}.", true);

        while (smtp.Primary_mail_send_count + smtp.Primary_failed_count < to.Length)
            Thread.Sleep(100);
        Console.WriteLine($"sent {smtp.Primary_mail_send_count}, failed {smtp.Primary_failed_count}");
        smtp.StopSending();
        return 0;
    }
}
