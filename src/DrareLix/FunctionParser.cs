/*
 * Turns a formula string in the single variable X into reverse Polish notation once, then
 * evaluates that notation for any number of X values. Parse reads the public Function field,
 * strips spaces, splits the text into lexemes, reorders them into postfix order with an operator
 * stack and checks that the result reduces to one value. Calculate walks the stored postfix list
 * with a stack of doubles. Both methods share the same stack field, and Calculate depends on the
 * PolizList and PolizTypeList left by a Parse that returned true. Evaluation failures are reported
 * through the Error field instead of by exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using N2;

namespace DrareLix
{
    public class FunctionParser
    {

        /// <summary>
        /// Lexemes in input order, stored as strings; a binary minus stays "-" while a unary minus
        /// is stored as "&amp;".
        /// </summary>
        private ArrayList LexemList = new ArrayList(); 
        /// <summary>
        /// Postfix form of LexemList; for example "2+3*X" becomes 2 3 X * +.
        /// </summary>
        private ArrayList PolizList = new ArrayList();
        /// <summary>
        /// Boxed int lexeme type for the PolizList entry at the same index, so Calculate need not
        /// classify the strings again.
        /// </summary>
        private ArrayList PolizTypeList = new ArrayList();
        /// <summary>
        /// Shared by Parse, which holds operators while reordering and then placeholders during the
        /// operand count, and by Calculate, which holds boxed double operands; each use empties it
        /// first.
        /// </summary>
        private Stack stack = new Stack();

        /// <summary>
        /// Formula text read by Parse; letters must be uppercase, because lowercase characters are
        /// rejected.
        /// </summary>
        public string Function;
        /// <summary>
        /// Set by Calculate when the last evaluation failed; the value it returned is then 0.
        /// </summary>
        public bool Error;

        /// <summary>
        /// Only this character is accepted as the decimal point inside numbers.
        /// </summary>
        private char DecimalSepator = Plotter.DecimalSepator;

        /// <summary>
        /// Classifies one character: 0 operator or parenthesis, 1 digit, 2 uppercase Latin letter,
        /// 3 decimal separator, -1 anything else.
        /// </summary>
        private int GetSymbolType(char chr) {
            if ((("+-*/^()&").IndexOf(chr)) > -1)
                return 0;
            if ((("0123456789").IndexOf(chr)) > -1)
                return 1;
            if ((("ABCDEFGHIJKLMNOPRSTUQVWXYZ").IndexOf(chr)) > -1)
                return 2;
            if (chr == DecimalSepator)
                return 3; 
            return -1;
        }

        /// <summary>
        /// Classifies a whole lexeme: 0 single operator or parenthesis, 1 number, 2 known function
        /// name, 3 the variable X, -1 invalid. Names are matched exactly and case-sensitively.
        /// </summary>
        private int GetLexemType(string str) {
            if (GetSymbolType(str[0]) == 2) {
                if (str.Equals("X"))
                    return 3;
                if (str.Equals("SIN"))
                    return 2;
                if (str.Equals("COS"))
                    return 2;
                if (str.Equals("TG"))
                    return 2;
                if (str.Equals("CTG"))
                    return 2;
                if (str.Equals("ARCSIN"))
                    return 2;
                if (str.Equals("ARCCOS"))
                    return 2;
                if (str.Equals("ARCTG"))
                    return 2;
                if (str.Equals("ARCCTG"))
                    return 2;
                if (str.Equals("LN"))
                    return 2;
                if (str.Equals("LG"))
                    return 2;
                if (str.Equals("EXP"))
                    return 2;
                if (str.Equals("SQR"))
                    return 2;
                if (str.Equals("SQRT"))
                    return 2;
                if (str.Equals("ABS"))
                    return 2;
                if (str.Equals("SH"))
                    return 2;
                if (str.Equals("CH"))
                    return 2;
                if (str.Equals("TH"))
                    return 2;
                return -1;
            }

            // A lexeme that starts with '-' and is longer than one character is checked as a
            // number with the sign removed; any other multi-character operator string is invalid.
            if (GetSymbolType(str[0]) == 0) {
                if (str.Length == 1)
                    return 0;
                if ((str[0]) == '-')
                    str = str.Remove(0, 1);
                else
                    return -1;
            }

            if (GetSymbolType(str[0]) == 1) {
                bool dotext = false;
                // Every character but the last must be a digit or the first decimal separator, and
                // the last must be a digit, so "12.5" is a number while "1." and "1.2.3" are not.
                for (int b = 0; b <= (str.Length - 2); b++)
                    if (GetSymbolType(str[b]) != 1)
                        if (GetSymbolType(str[b]) == 3 & dotext == false)
                            dotext = true;
                        else
                            return -1;
                if (GetSymbolType(str[str.Length - 1]) == 1)
                    return 1;
                return -1;
            }
            return -1; 
        }

        /// <summary>
        /// A higher value binds tighter: functions 5, ^ 4, * and / 3, and +, - and unary &amp; 2.
        /// "(" has 0 so any operator can be pushed above it, and ")" never reaches the stack.
        /// </summary>
        private int GetPriority(string str) {
            if (GetLexemType(str) == 2)
                return 5;
            if (str.Equals("^"))
                return 4;
            if (str.Equals("*") | str.Equals("/"))
                return 3;
            if (str.Equals("+") | str.Equals("-"))
                return 2;
            if (str.Equals("&"))
                return 2;
            if (str.Equals(")"))
                return 1;
            if (str.Equals("("))
                return 0;
            return -1; 
        }

        /// <summary>
        /// Returns false on empty text, an unknown character or lexeme, unbalanced parentheses or a
        /// postfix list that does not reduce to one value; true leaves the lists ready for
        /// Calculate.
        /// </summary>
        public bool Parse() {
            int a;
            string str1 = Function;

            LexemList.Clear();
            if (str1.Length == 0)
                return false;
            //Удаление пробелов 
            for (a = 0; a <= str1.Length - 1; a++)
                if (str1[a] == ' ') {
                    // Removing a character shifts the next one into index a, so a is stepped back
                    // to examine it.
                    str1 = str1.Remove(a, 1);
                    a -= 1;
                }
                else if (GetSymbolType(str1[a]) == -1)
                    return false;
            //Выделение лексем
            while (str1.Length > 0) {
                if (GetSymbolType(str1[0]) == 0)
                {
                    // A minus at the start or right after "(" has no left operand and becomes the
                    // unary "&"; elsewhere it stays a binary "-". For "-X" the lexemes are & X.
                    if (str1[0] == '-') {
                        if (LexemList.Count == 0) {
                            LexemList.Add("&");
                            str1 = str1.Remove(0, 1);
                            continue;
                        }
                        else if (LexemList[LexemList.Count - 1].Equals("(")) {
                            LexemList.Add("&");
                            str1 = str1.Remove(0, 1);
                            continue;
                        }
                    }
                    LexemList.Add(str1[0].ToString());
                    str1 = str1.Remove(0, 1);
                }
                else
                {
                    // Any run of non-operator characters forms one lexeme, so "2X" or "SINX"
                    // becomes a single invalid lexeme and Parse fails; functions need parentheses,
                    // as in SIN(X).
                    string str2 = str1[0].ToString();
                    str1 = str1.Remove(0, 1);
                    if (str1.Length == 0)
                    {
                        LexemList.Add(str2);
                        continue;
                    }
                        // The & in this condition evaluates str1[0] even when str1 is empty, so
                        // the break below must end the loop as soon as the last character is
                        // taken.
                        while (GetSymbolType(str1[0]) != 0 & str1.Length > 0) {
                            str2 += str1[0].ToString();
                            str1 = str1.Remove(0, 1);
                            if (str1.Length == 0)
                                break;
                        }
                    LexemList.Add(str2);
                }
            }
            // Обратная польская запись
            while (stack.Count > 0)
                stack.Pop();
            PolizList.Clear();
            PolizTypeList.Clear();
            for (a = 0; a <= LexemList.Count - 1; a++) {
                str1 = ((string )(LexemList[a]));
                if (GetLexemType(str1) == -1)
                    return false;
                if ((str1.Equals("(")))
                    stack.Push(str1);
                else if (str1.Equals(")"))
                {
                    // Moves operators to the output until the matching "(", which is dropped;
                    // running out of stack means a ")" with no opening one.
                    while (true)
                    {
                        if (stack.Count == 0)
                            return false;
                        if (stack.Peek().Equals("("))
                        {
                            stack.Pop();
                            break;
                        }
                        PolizList.Add(stack.Pop());
                    }
                }
                else if (GetLexemType(str1) == 1 | GetLexemType(str1) == 3)
                    PolizList.Add(str1);
                else if (GetLexemType(str1) == 0 | GetLexemType(str1) == 2) {
                    if (stack.Count > 0) {
                        // Otherwise every stacked operator of equal or higher priority is emitted
                        // before pushing, so equal levels evaluate left to right: "2^3^2" gives 2
                        // 3 ^ 2 ^, which is 64, "-2+3" gives 2 & 3 +, which is 1, and "SIN(X)^2"
                        // gives X SIN 2 ^.
                        if (GetPriority(str1) > GetPriority((string )stack.Peek()))
{
                            stack.Push(str1);
                            continue;
                        }
                        while (stack.Count > 0 && GetPriority((string)stack.Peek()) >= GetPriority(str1))
                            PolizList.Add(stack.Pop());
                        stack.Push(str1);
                    }
                    else
                        stack.Push(str1);
                }
                else
                    return false;
            }
            // Remaining operators are emitted in stack order; a leftover "(" means it was never
            // closed.
            while (stack.Count > 0) {
                str1 = ((string )(stack.Pop()));
                if (str1.Equals("("))
                    return false;
                PolizList.Add(str1);
            }
            // Records each entry's type and simulates evaluation by counting operands: numbers and
            // X add one, binary operators need two and leave one, while functions and & keep the
            // count. For 2 3 X * + the count goes 1, 2, 3, 2, 1.
            for (a = 0; a <= PolizList.Count - 1; a++) {
                PolizTypeList.Add(GetLexemType(((string )(PolizList[a]))));
                if ((((int )(PolizTypeList[a])) == 1 | ((int )(PolizTypeList[a])) == 3))
                    stack.Push("X");
                else if (((int )(PolizTypeList[a])) == 0 && !((string )PolizList[a]).Equals("&"))
                    if (stack.Count < 2)
                        return false;
                    else
                        stack.Pop();
            }
            // More than one leftover operand means two values with no operator between them, e.g.
            // "(1)(2)"; none means the formula yields no value, e.g. "()".
            if (stack.Count != 1)
                return false;
            return true;
        }

        /// <summary>
        /// Evaluates the stored postfix list with x substituted for X. Any exception, such as
        /// popping an empty stack, and any end state other than a single value set Error and return
        /// 0. Cases that do not throw pass through as double values, so division by zero gives
        /// infinity and LN of a negative number gives NaN.
        /// </summary>
        public double Calculate(double x) {
            try
            {
                //Вычисление польской записи
                while (stack.Count > 0)
                    stack.Pop();
                Error = false;
                for (int a = 0; a <= PolizList.Count - 1; a++)
                {
                    string str = ((string )PolizList[a]);
                    if (((int )PolizTypeList[a]) == 1)
                        stack.Push(Convert.ToDouble(str));
                    else if (((int )PolizTypeList[a]) == 3)
                        stack.Push(x);
                    else if (str.Equals("SIN"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Sin(b));
                    }
                    else if (str.Equals("COS"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Cos(b));
                    }
                    else if (str.Equals("TG"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Tan(b));
                    }
                    else if (str.Equals("CTG")) {
                        double b = ((double )stack.Pop());
                        stack.Push(1 / System.Math.Tan(b));
                    }
                    else if (str.Equals("ARCSIN")) {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Asin(b));
                    }
                    else if (str.Equals("ARCCOS")) {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Acos(b));
                    }
                    else if (str.Equals("ARCTG"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Atan(b));
                    }
                    else if (str.Equals("ARCCTG"))
                    {
                        double b = ((double )stack.Pop());
                        // Arc cotangent is computed as π/2 minus the arc tangent, which gives
                        // values between 0 and π.
                        stack.Push(System.Math.PI / 2 - System.Math.Atan(b));
                    }
                    else if (str.Equals("SH"))
                    {
                        // SH, CH and TH are the hyperbolic sine, cosine and tangent, written out
                        // with Math.Exp.
                        double b = ((double )stack.Pop());
                        stack.Push((System.Math.Exp(b) - System.Math.Exp(-b)) / 2);
                    }
                    else if (str.Equals("CH"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push((System.Math.Exp(b) + System.Math.Exp(-b)) / 2);
                    }
                    else if (str.Equals("TH"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push((System.Math.Exp(b) - System.Math.Exp(-b)) / (System.Math.Exp(b) + System.Math.Exp(-b)));
                    }
                    else if (str.Equals("LN"))
                    {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Log(b));
                    }
                    else if (str.Equals("LG")) {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Log10(b));
                    }
                    else if (str.Equals("EXP")) {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Exp(b));
                    }
                    else if (str.Equals("SQR")) {
                        double b = ((double )stack.Pop());
                        stack.Push(b * b);
                    }
                    else if (str.Equals("SQRT")) {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Sqrt(b));
                    }
                    else if (str.Equals("ABS")) {
                        double b = ((double )stack.Pop());
                        stack.Push(System.Math.Abs(b));
                    }
                    else if (str.Equals("^")) {
                        // The right operand is on top, so it is popped first: for 2 3 ^, b is 3, c
                        // is 2 and the result is 8.
                        double b = ((double )stack.Pop());
                        double c = ((double )stack.Pop());
                        stack.Push(System.Math.Pow(c, b));
                    }
                    else if (str.Equals("*")) {
                        double b = ((double )stack.Pop());
                        double c = ((double )stack.Pop());
                        stack.Push(c * b);
                    }
                    else if (str.Equals("/")) {
                        double b = ((double )stack.Pop());
                        double c = ((double )stack.Pop());
                        stack.Push(c / b);
                    }
                    else if (str.Equals("+")) {
                        double b = ((double )stack.Pop());
                        double c = ((double )stack.Pop());
                        stack.Push(c + b);
                    }
                    else if (str.Equals("-")) {
                        double b = ((double )stack.Pop());
                        double c = ((double )stack.Pop());
                        stack.Push(c - b);
                    }
                    else if (str.Equals("&")) {
                        // The unary minus from the tokenizer negates only the single top value.
                        double b = ((double )stack.Pop());
                        stack.Push(-b);
                    }
                }
                // A well-formed list leaves exactly one value.
                if (stack.Count == 1) {
                    return ((double )stack.Pop());
                }
                else {
                    Error = true;
                    return 0;
                }
            }
            catch {
                Error = true;
                return 0;
            }
        }
    }
}
