/*
 * A whole-number operand of the RPN evaluator. It parses its text into a long, and its arithmetic
 * and comparison methods unwrap both sides through Of, compute on long values and wrap the result
 * in a new operand named with InternalOperand: a LongOperand for arithmetic, a BoolOperand for
 * comparisons.
 */
using System;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class LongOperand : Operand, IArithmeticOperations, IComparisonOperations
    {
        public LongOperand(string szVarName, object varValue) : base(szVarName, varValue) { }
        public LongOperand(string szVarName) : base(szVarName) { }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override void ExtractAndSetValue(string szValue, bool bFormula)
        {
            // With bFormula true the parse is skipped and the value stays 0; otherwise text such
            // as "12" or " -7 " parses, while "1.5" or "1,000" throws.
            long nValue = 0;

            if (!bFormula && long.TryParse(szValue, out nValue) == false)
                throw new Exception("Unable to convert " + szValue + " to a long value");

            m_VarValue = nValue;
        }

        private static long Of(IOperand operand)
        {
            // Both sides must be LongOperand, so combining a long with any other operand type
            // raises RPN_Exception instead of converting it.
            if (operand is LongOperand == false)
                throw new RPN_Exception("Operand is not a LongOperand; invalid argument.");
            return Convert.ToInt64((operand as Operand).Value);
        }

        private IOperand Long(long value) { return new LongOperand(InternalOperand, value); }
        private IOperand Bool(bool value) { return new BoolOperand(InternalOperand, value); }

        public IOperand Plus(IOperand rhs) { return Long(Of(this) + Of(rhs)); }
        public IOperand Minus(IOperand rhs) { return Long(Of(this) - Of(rhs)); }
        public IOperand Multiply(IOperand rhs) { return Long(Of(this) * Of(rhs)); }
        /// <summary>
        /// Integer division truncates toward zero (7 / 2 is 3, -7 / 2 is -3), and a zero right side
        /// throws DivideByZeroException; Modulo keeps the left side's sign, so -7 % 3 is -1.
        /// </summary>
        public IOperand Divide(IOperand rhs) { return Long(Of(this) / Of(rhs)); }
        public IOperand Modulo(IOperand rhs) { return Long(Of(this) % Of(rhs)); }

        public IOperand EqualTo(IOperand rhs) { return Bool(Of(this) == Of(rhs)); }
        public IOperand NotEqualTo(IOperand rhs) { return Bool(Of(this) != Of(rhs)); }
        public IOperand LessThan(IOperand rhs) { return Bool(Of(this) < Of(rhs)); }
        public IOperand LessThanOrEqualTo(IOperand rhs) { return Bool(Of(this) <= Of(rhs)); }
        public IOperand GreaterThan(IOperand rhs) { return Bool(Of(this) > Of(rhs)); }
        public IOperand GreaterThanOrEqualTo(IOperand rhs) { return Bool(Of(this) >= Of(rhs)); }
    }
}
