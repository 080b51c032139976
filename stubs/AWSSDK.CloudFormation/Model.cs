// Stand-in for AWSSDK.CloudFormation (not served): the request, response and model types that Aldator.Aws uses.
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.CloudFormation
{
    /// <summary>
    /// Only these eleven statuses are defined, whereas the AWS SDK's StackStatus also has
    /// in-progress values such as CREATE_IN_PROGRESS, UPDATE_IN_PROGRESS and DELETE_IN_PROGRESS.
    /// </summary>
    public sealed class StackStatus : ConstantClass
    {
        public static readonly StackStatus CREATE_COMPLETE = new StackStatus("CREATE_COMPLETE");
        public static readonly StackStatus UPDATE_COMPLETE = new StackStatus("UPDATE_COMPLETE");
        public static readonly StackStatus DELETE_COMPLETE = new StackStatus("DELETE_COMPLETE");
        public static readonly StackStatus ROLLBACK_IN_PROGRESS = new StackStatus("ROLLBACK_IN_PROGRESS");
        public static readonly StackStatus ROLLBACK_COMPLETE = new StackStatus("ROLLBACK_COMPLETE");
        public static readonly StackStatus UPDATE_ROLLBACK_IN_PROGRESS = new StackStatus("UPDATE_ROLLBACK_IN_PROGRESS");
        public static readonly StackStatus UPDATE_ROLLBACK_COMPLETE = new StackStatus("UPDATE_ROLLBACK_COMPLETE");
        public static readonly StackStatus CREATE_FAILED = new StackStatus("CREATE_FAILED");
        public static readonly StackStatus DELETE_FAILED = new StackStatus("DELETE_FAILED");
        public static readonly StackStatus ROLLBACK_FAILED = new StackStatus("ROLLBACK_FAILED");
        public static readonly StackStatus UPDATE_ROLLBACK_FAILED = new StackStatus("UPDATE_ROLLBACK_FAILED");

        public StackStatus(string value) : base(value) { }

        public static StackStatus FindValue(string value) => FindValue<StackStatus>(value);
    }
}

namespace Amazon.CloudFormation.Model
{
    public class Parameter
    {
        public string ParameterKey { get; set; }
        public string ParameterValue { get; set; }
        public bool? UsePreviousValue { get; set; }
    }

    public class Tag
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Only five of the AWS SDK Stack's properties are present; Outputs, CreationTime,
    /// StackStatusReason and the rest are missing.
    /// </summary>
    public class Stack
    {
        public string StackId { get; set; }
        public string StackName { get; set; }
        public StackStatus StackStatus { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
    }

    public class StackResource
    {
        public string LogicalResourceId { get; set; }
        public string PhysicalResourceId { get; set; }
        public string ResourceType { get; set; }
    }

    public class CreateStackRequest
    {
        public string StackName { get; set; }
        public string TemplateURL { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        public int? TimeoutInMinutes { get; set; }
        public List<string> Capabilities { get; set; } = new List<string>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
    }

    public class CreateStackResponse : AmazonWebServiceResponse
    {
        public string StackId { get; set; }
    }

    public class UpdateStackRequest
    {
        public string StackName { get; set; }
        public string TemplateURL { get; set; }
        public bool? UsePreviousTemplate { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        public List<string> Capabilities { get; set; } = new List<string>();
        public List<Tag> Tags { get; set; } = new List<Tag>();
    }

    public class UpdateStackResponse : AmazonWebServiceResponse
    {
        public string StackId { get; set; }
    }

    public class DeleteStackRequest
    {
        public string StackName { get; set; }
    }

    public class DeleteStackResponse : AmazonWebServiceResponse { }

    public class DescribeStacksRequest
    {
        public string StackName { get; set; }
    }

    public class DescribeStacksResponse : AmazonWebServiceResponse
    {
        public List<Stack> Stacks { get; set; } = new List<Stack>();
    }

    public class DescribeStackResourcesRequest
    {
        public string StackName { get; set; }
    }

    public class DescribeStackResourcesResponse : AmazonWebServiceResponse
    {
        public List<StackResource> StackResources { get; set; } = new List<StackResource>();
    }
}
