/*
 * Checks the formula parser in the order it needs: set Function, call Parse, then Calculate at one
 * x. Valid formulas are compared with hand-worked results or System.Math, covering precedence,
 * left grouping, unary minus and each named function, and malformed formulas must make Parse
 * return false.
 */
using System;
using DrareLix;
using N2;
using Xunit;

namespace Plotter.Tests
{
    public class FunctionParserTests
    {
        /// <summary>
        /// Fails unless Parse succeeds and Error stays false after Calculate, passing the formula
        /// as the assertion message so that a failing case names itself.
        /// </summary>
        static double Value(string function, double x)
        {
            FunctionParser parser = new FunctionParser();
            parser.Function = function;
            Assert.True(parser.Parse(), function);
            double value = parser.Calculate(x);
            Assert.False(parser.Error, function);
            return value;
        }

        [Fact]
        public void OperatorsFollowPrecedenceAndBrackets()
        {
            // 4^2 is 16, times 3 is 48, plus 2 is 50, so power binds before multiplication and
            // multiplication before addition.
            Assert.Equal(50, Value("2+3*4^2", 0));
            Assert.Equal(9, Value("(1+2)*3", 0));
            // Left grouping gives 8-3-2 = 3 and 8/2/2 = 2; right grouping would give 7 and 8.
            Assert.Equal(3, Value("8-3-2", 0));
            Assert.Equal(2, Value("8/2/2", 0));
            // The separator is read from the form so the formula matches the current culture; 1.5
            // times 2 gives 3.
            Assert.Equal(3, Value("1" + N2.Plotter.DecimalSepator + "5*X", 2));
        }

        [Fact]
        public void LeadingMinusNegates()
        {
            // Minus 9 at X = 3 shows the power is taken before the sign is applied.
            Assert.Equal(-9, Value("-X^2", 3));
            Assert.Equal(-6, Value("2*(-X)", 3));
        }

        [Fact]
        public void FunctionsBindTighterThanOperators()
        {
            Assert.Equal(Math.Sin(2) * Math.Sin(2), Value("SIN(X)^2", 2), 12);
            Assert.Equal(Math.Cos(2) + 1, Value("COS(X)+1", 2), 12);
            Assert.Equal(Math.Tan(0.5), Value("TG(X)", 0.5), 12);
            Assert.Equal(1 / Math.Tan(0.5), Value("CTG(X)", 0.5), 12);
            Assert.Equal(Math.Asin(0.5), Value("ARCSIN(X)", 0.5), 12);
            Assert.Equal(Math.Acos(0.5), Value("ARCCOS(X)", 0.5), 12);
            Assert.Equal(Math.Atan(0.5), Value("ARCTG(X)", 0.5), 12);
            Assert.Equal(Math.PI / 2 - Math.Atan(0.5), Value("ARCCTG(X)", 0.5), 12);
            Assert.Equal(Math.Sinh(0.5), Value("SH(X)", 0.5), 12);
            Assert.Equal(Math.Cosh(0.5), Value("CH(X)", 0.5), 12);
            Assert.Equal(Math.Tanh(0.5), Value("TH(X)", 0.5), 12);
            Assert.Equal(Math.Log(5), Value("LN(X)", 5), 12);
            // LG is base ten, so 100 gives 2; SQR squares, so -3 gives 9.
            Assert.Equal(2, Value("LG(X)", 100), 12);
            Assert.Equal(Math.Exp(2), Value("EXP(X)", 2), 12);
            Assert.Equal(9, Value("SQR(X)", -3));
            Assert.Equal(2, Value("SQRT(ABS(X))", -4));
        }

        [Fact]
        public void ParseRejectsMalformedFormulas()
        {
            string dot = N2.Plotter.DecimalSepator.ToString();
            // The cases cover implicit multiplication, unbalanced brackets, dangling or leading
            // operators, adjacent bracket groups, lower case, an unknown character, trailing or
            // repeated separators and an unknown function name.
            foreach (string function in new[] { "", "2X", "SIN(", "X)", "1+", "*X", "+", "(1)(2)", "sin(x)", "X#2", "1" + dot, "1" + dot + "2" + dot + "3", "FOO(X)" })
            {
                FunctionParser parser = new FunctionParser();
                parser.Function = function;
                Assert.False(parser.Parse(), function);
            }
        }
    }
}
