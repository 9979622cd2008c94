using System;

namespace MailAttachmentDownloader.ProcessMessages
{
    /// <summary>
    /// A helper class while working with Operand instances.
    /// </summary>
    public class OperandHelper
    {
        /// <summary>
        /// Creates an operand with given name, type and value specified.
        /// </summary>
        public static Operand CreateOperand(string szVarName, Type varType,
                                                  object varValue)
        {
            // Matches on the full type name. Both Int32 and Int64 become LongOperand, and any
            // other type, for example string, throws RPN_Exception.
            switch (varType.ToString())
            {
                case "System.Int32":
                case "System.Int64":
                    return new LongOperand(szVarName, varValue);
                case "System.Boolean":
                    return new BoolOperand(szVarName, varValue);
                default:
                    throw new RPN_Exception("invalid value type specified, passed=" +
                                             varType.ToString());
            }
        }

        /// <summary>
        /// Creates an operand with given name and type 
        /// specified with value set to null.
        /// </summary>
        public static Operand CreateOperand(string szVarName, Type varType)
        {
            // The operand starts with a null value, to be filled in later.
            return CreateOperand(szVarName, varType, null);
        }
    }
}
