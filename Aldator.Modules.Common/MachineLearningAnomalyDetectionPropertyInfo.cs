namespace Aldator.Modules.Common;

/// <summary>
/// An entry of a data collection's anomaly-detection settings (RuleBasedModelDefinition); nothing
/// reads its members yet.
/// </summary>
public class MachineLearningAnomalyDetectionPropertyInfo
{
}
