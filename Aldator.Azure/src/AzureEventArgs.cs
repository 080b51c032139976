/*
 * Event arguments for Azure operations. The completion type adds a result string, deployment name
 * and operation type to the standard error, cancellation and user-state fields. The progress type
 * adds an action description to a percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Aldator.Azure;

public class AzureCompletedEventArgs : AsyncCompletedEventArgs
{
    public AzureCompletedEventArgs(string result, string deploymentName, AzureOperationType operationType, Exception ex, bool cancelled, object userState) : base(ex, cancelled, userState)
    {
        this.Result = result;
        this.OperationType = operationType;
        this.DeploymentName = deploymentName;
    }

    public string Result { get; set; }
    public string DeploymentName { get; set; }
    public AzureOperationType OperationType { get; set; }
    /// <summary>
    /// The constructor does not set this, so it stays null until the raiser assigns it.
    /// </summary>
    public List<string> LaunchedInstances { get; set; }
}

public class AzureProgressChangedEventArgs : ProgressChangedEventArgs
{
    public AzureProgressChangedEventArgs(string currentAction, int progressPercentage, object userState) : base(progressPercentage, userState)
    {
        CurrentAction = currentAction;
    }

    public string CurrentAction { get; set; }
}
