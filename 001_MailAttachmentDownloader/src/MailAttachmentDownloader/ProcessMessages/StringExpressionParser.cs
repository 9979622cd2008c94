using System;
using System.Collections;

namespace MailAttachmentDownloader.ProcessMessages
{
    public class RPNParser
    {
        public RPNParser()
        { }

        public object EvaluateExpression(string szExpr, Type varType, bool bFormula, Hashtable htValues)
        {
            // get the postfix/RPN(Reverse Polish Notation) notation collection
            ArrayList arrResult = GetPostFixNotation(szExpr, varType, bFormula);
            return EvaluateRPN(arrResult, varType, htValues);
        }

        public ArrayList GetPostFixNotation(string szExpr, Type varType, bool bFormula)
        {
            /**
            * Let's cover a few rules before movin' ahead :
            * 
            * 1.  When an operand ( number, variable ) is encountered it is directly dumped into the output.
            * 2.  When an operator is encountered:
            *      a. If Stack is empty, directly push the operator into stack.
            *      b. If Stack is non-empty keep popping all the tokens having precedence above and equal to the token
            *          and dump into the output. Push the operator to the stack after it.
            * 3.  When '(' is found simply push it into the stack.
            * 4.  When ')' is found keep popping till '(' is found and dump all of them into output and discard both the braces.
            * 
            */
            Stack stcOperands = new Stack();

            // used for debugging only
            string szInfix = string.Empty;

            // this will be the final list of the postfix(RPN) expression
            ArrayList arrExpr = new ArrayList();

            Tokenizer tokenizer =
                    new Tokenizer(szExpr, 
                        ExpressionType.ET_ARITHMETIC | ExpressionType.ET_COMPARISON | ExpressionType.ET_LOGICAL);

            foreach (Token token in tokenizer)
            {
                string szToken = token.Value.Trim();

                if (szToken.Length == 0)
                {
                    continue;
                }

                // if its not an operator
                if (!OperatorHelper.IsOperator(szToken))
                {
                    // create an operand instance
                    Operand operand = OperandHelper.CreateOperand(szToken, varType);
                    // extract the value and assign it to the operand
                    operand.ExtractAndSetValue(szToken, bFormula);

                    // append to arraylist
                    arrExpr.Add(operand);

                    // used for debugging only
                    szInfix += szToken;
                }  // end if IsOperator
                else
                {
                    // Here we encountered an operator.
                    // convert operator to upper case, as all our operator strings in OperatorHelper are in upper case
                    string szOperator = szToken.ToUpperInvariant();

                    if (szOperator == Operators.otLeftParaen)
                    {
                        // if operator is '(' then push it into stack
                        stcOperands.Push(szOperator);
                    }  // end if leftParen 
                    else
                    {
                        if (szOperator == Operators.otRightParen)
                        {
                            // if we encounter ')' then extract all operators from
                            // stack and write them to arraylist until we found a '('
                            while (((string)stcOperands.Peek()) != Operators.otLeftParaen)
                            {
                                IOperator tmpOperator =
                                        OperatorHelper.CreateOperator((string)stcOperands.Pop());
                                arrExpr.Add(tmpOperator);

                                // used for debugging only
                                szInfix += ((Operator)tmpOperator).OperatorType;

                                // this means that someone missed the left paren
                                if (stcOperands.Count == 0)
                                {
                                    throw new RPN_Exception("Charlie don't surf!");
                                }
                            }

                            // pop the '('
                            stcOperands.Pop();
                        }  // end if rightParen
                        else
                        {
                            // handle all other operators
                            // if stack is empty or operator exist is '(' then
                            // directly push the operator onto the stack
                            if (stcOperands.Count == 0 ||
                                    (string)stcOperands.Peek() == Operators.otLeftParaen ||
                                        OperatorHelper.IsHigherPrecOperator(szOperator, (string)stcOperands.Peek()))
                            {
                                // push the operator onto the stack
                                stcOperands.Push(szOperator);
                            }
                            else
                            {
                                // while the operator at the sthe peek of the stack is either a lower order or equal
                                // prceding operator pop it and push it to arraylist
                                while (stcOperands.Count != 0 &&
                                        (OperatorHelper.IsLowerPrecOperator(szOperator, (string)stcOperands.Peek()) ||
                                            OperatorHelper.IsEqualPrecOperator(szOperator, (string)stcOperands.Peek())) &&
                                                (string)stcOperands.Peek() != Operators.otLeftParaen)
                                {
                                    // pop the operator from the stack
                                    string szTmpOperator = (string)stcOperands.Pop();

                                    // push the operator at the stack to output
                                    IOperator tmpOperator = OperatorHelper.CreateOperator(szTmpOperator);
                                    arrExpr.Add(tmpOperator);

                                    // used for debugging only
                                    szInfix += szTmpOperator;
                                }

                                // now push the operator which we were dealing with
                                stcOperands.Push(szOperator);
                            }
                        }  // end else
                    }  // end else
                }  // end else
            }  // end foreach

            // now we have exhausted all the tokens - lets copy the remaining operators from 
            // stack to output
            while (stcOperands.Count != 0)
            {
                string szLastOperator = (string)stcOperands.Pop();

                // if operator is not a leftParen push it to output
                if (szLastOperator == Operators.otLeftParaen)
                {
                    throw new RPN_Exception("Left paranthesis found at the end : Charlie don't surf!");
                }
                else
                {
                    // create an instance of the operator
                    IOperator tmpOperator = OperatorHelper.CreateOperator(szLastOperator);
                    // push the operator to arraylist
                    arrExpr.Add(tmpOperator);

                    // used for debugging only
                    szInfix += szLastOperator;
                }
            } // end while

            return arrExpr;
        }

        public string Convert2String(ArrayList arrExpr)
        {
            string szInfix = String.Empty;
            foreach (Object o in arrExpr)
            {
                szInfix += o.ToString();
            }

            return szInfix;
        }

        public object EvaluateRPN(ArrayList arrExpr, Type varType, Hashtable htValues)
        {
            // used to hold RPN(Reverse Polish Notation) expression
            Stack stcRpn = new Stack();

            Operand oprnd1 = null;
            Operand oprnd2 = null;

            // for each ExpressionElement in the arraylist
            foreach (object o in arrExpr)
            {
                oprnd1 = null;
                oprnd2 = null;

                // if its an operand ( identifier or value )
                if (o is IOperand)
                {
                    stcRpn.Push(o); // push it onto the stack
                }
                else if (o is IOperator)
                { // else if it an operator - pop two operand evaluate and push the result ( operand )
                    // pop the operands
                    oprnd2 = (Operand)stcRpn.Pop();

                    // set the value of the variable
                    if (htValues != null)
                    {
                        oprnd2.Value = htValues[oprnd2.Name];
                    }

                    // if stack is empty means there's only one operand in stack to perform operation with
                    if (stcRpn.Count > 0)
                    {
                        oprnd1 = (Operand)stcRpn.Pop();

                        // set the value of the variable
                        if (htValues != null)
                        {
                            oprnd1.Value = htValues[oprnd1.Name];
                        }
                    }

                    // evaluate the result and push it onto the stack
                    IOperand rslt = ((IOperator)o).Eval(oprnd1, oprnd2);
                    stcRpn.Push(rslt);
                } // end else if
            }  // end foreach

            return ((Operand)stcRpn.Pop()).Value;
        }
    }

    public class RPN_Exception : ApplicationException
    {
        public RPN_Exception() : base() { }
        public RPN_Exception(string szMessage) : base(szMessage) { }
        public RPN_Exception(string szMessage, Exception innerException) :
            base(szMessage, innerException)
        { }
    }
}
