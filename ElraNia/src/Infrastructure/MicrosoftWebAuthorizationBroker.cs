using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;

namespace ElraNia.Infrastructure;

public class MicrosoftWebAuthorizationBroker
{
    /// <summary>Gets or sets the folder that tokens are stored in, when a data store is NOT specified.</summary>
    public static string Folder = "Google.Apis.Auth";

    /// <summary>
    /// Asynchronously authorizes the specified user to access the specified scopes using the Microsoft login pages in a web browser and a local server to receive the callback.<br/>  If the user has already
    /// authorized access, no prompting will occur. If the tokens for the user are
    /// already stored in the <paramref name="dataStore"/>, no exceptions should be encountered.
    /// </summary>
    /// <param name="clientSecrets">Client secrets which includes the client id and the client secret</param>
    /// <param name="scopes">The scopes which the client is asking to be authorized</param>
    /// <param name="user">
    /// The user to authorize. This must be unique for each user that requires a different credential.
    /// </param>
    /// <param name="taskCancellationToken">
    /// Cancellation token to cancel an operation after it has already started
    /// </param>
    /// <param name="dataStore">
    /// The data store used to store the credentials once authorized.
    /// If not specified <see cref="Folder"/> datastore will be used which is located in  %AppData%/%Folder%.
    /// </param>
    /// <param name="codeReceiver">Receiver for authorization code</param>
    /// <returns>User's credential</returns>
    public static async Task<UserCredential> AuthorizeAsync(ClientSecrets clientSecrets, IEnumerable<string> scopes,
        string user, CancellationToken taskCancellationToken, IDataStore dataStore = null, ICodeReceiver codeReceiver = null)
    {
        return await AuthorizeAsync(
            new MicrosoftAuthorizationCodeFlow.Initializer { ClientSecrets = clientSecrets }, scopes, user, taskCancellationToken, dataStore, codeReceiver).ConfigureAwait(false);
    }

    public static async Task<UserCredential> AuthorizeAsync(MicrosoftAuthorizationCodeFlow.Initializer initializer, IEnumerable<string> scopes, string user,
        CancellationToken taskCancellationToken, IDataStore dataStore = null, ICodeReceiver codeReceiver = null)
    {
        initializer.Scopes = scopes;
        initializer.DataStore = dataStore ?? new FileDataStore(Folder);

        codeReceiver ??= new LocalServerCodeReceiver();
        var app = new AuthorizationCodeInstalledApp(new MicrosoftAuthorizationCodeFlow(initializer), codeReceiver);
        return await app.AuthorizeAsync(user, taskCancellationToken).ConfigureAwait(false);
    }
}
