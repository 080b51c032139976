/*
 * Holds either a token or an already built Expression during parsing, plus a NegativeModifier flag
 * that starts false.
 */
namespace Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel
{
    public class ParsingBlock
    {
        public DslToken DslToken { get; set; }

        public Expression Expression { get; set; }

        public bool NegativeModifier { get; set; } = false;

        /// <summary>
        /// The token wins when both are set. When neither is set the result is 0, the same as a
        /// token at the first character.
        /// </summary>
        public int Position
        {
            get
            {
                if (this.DslToken != null)
                {
                    return this.DslToken.Position;
                }

                if (this.Expression != null)
                {
                    return this.Expression.Position;
                }

                return 0;
            }
        }
    }
}
