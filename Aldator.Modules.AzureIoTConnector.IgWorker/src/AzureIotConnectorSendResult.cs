/*
 * Lists the three send outcomes that a MessageEnvelope records in its SendResult.
 */
namespace Aldator.Modules.AzureIoTConnector.IgWorker.Connector
{
    enum AzureIotConnectorSendResult
    {
        Handled,
        NotHandled,
        Enqueued
    }
}
