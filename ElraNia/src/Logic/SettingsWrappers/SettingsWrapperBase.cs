namespace ElraNia.Logic.SettingsWrappers
{
    /// <summary>
    /// Stores an IWsSmtp that subclasses read through the protected field.
    /// </summary>
    public class SettingsWrapperBase
    {
        protected IWsSmtp _smtp;

        public SettingsWrapperBase(IWsSmtp smtp)
        {
           _smtp = smtp;
        }
    }
}
