// Stand-in for MathParserNet's Parser (NuGet package MathParserNet, not served), with the one
// member WebRiegosalz calls: SimplifyDouble(string) evaluates an arithmetic expression whose
// numbers use '.' as decimal point, e.g. "1.5*(0.8-0.1)^1.5", and returns its value. The
// arithmetic (+ - * / ^, parentheses, unary minus) is handed to info.lundin.math's
// ExpressionParser; an expression it cannot read throws.
using info.lundin.math;

namespace MathParserNet
{
    public class Parser
    {
        private readonly ExpressionParser parser = new ExpressionParser();

        public double SimplifyDouble(string expression)
        {
            return parser.Parse(expression);
        }
    }
}
