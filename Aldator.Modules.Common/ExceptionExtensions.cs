using System.Text;

namespace Aldator.Modules.Common;

public static class ExceptionExtensions
{
    /// <summary>Appends the exception and each inner exception, one per line, with its type, message and stack trace.</summary>
    public static void WriteTo(this Exception exception, StringBuilder sb)
    {
        for (var ex = exception; ex != null; ex = ex.InnerException)
        {
            if (!ReferenceEquals(ex, exception))
            {
                sb.Append(" ---> ");
            }
            sb.Append(ex.GetType().FullName).Append(": ").AppendLine(ex.Message);
            if (ex.StackTrace != null)
            {
                sb.AppendLine(ex.StackTrace);
            }
        }
    }

    public static string WriteTo(this Exception exception)
    {
        var sb = new StringBuilder();
        exception.WriteTo(sb);
        return sb.ToString();
    }
}
