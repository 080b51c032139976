namespace Aldator.Modules.WebService.Api
{
   /// <summary>
   /// Scope enumeration indicating that the parameter combination is for DT only, AC only, or AC providing DT (ACDT) for deployment.
   /// </summary>
   public enum ParameterScope
   {
      /// <summary>
      /// The parameter is for DT only.
      /// </summary>
      DTOnly = 1,
      /// <summary>
      /// The parameter is for the ACOB only.
      /// </summary>
      ACOnly = 2,
      /// <summary>
      /// The parameter is for the ACOB passed into the DT.
      /// </summary>
      ACDT = 3,
   }
}
