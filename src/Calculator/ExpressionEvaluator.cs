/*
 * Evaluates a text expression to a double by splitting it recursively, using a small table of
 * one-character variables. Callers register, update, remove or list variables, may store a prior
 * result in slot zero with SetAnswer, and then call TryEvaluate, which clears the error flag and
 * runs Evaluate. Evaluate tries each form in turn: it strips a wrapping group, parses a number,
 * matches a constant, looks up a variable, applies a three-character function, or splits at a
 * binary token and recurses on both sides. The token, position, priority and depth fields are
 * scratch state shared by every recursive call, so each value is read before the next recursion
 * overwrites it.
 */
namespace Calculator
{
    using System;
    using System.Globalization;
    using Utilities;

    public class ExpressionEvaluator
    {
        /// <summary>
        /// Each character is one variable symbol, and its index in this string is the index of its
        /// value in variableValues, so the two must shift together.
        /// </summary>
        private string variableNames;
        /// <summary>
        /// The fields from here to parsedValue are per-call scratch that any nested Evaluate call
        /// overwrites.
        /// </summary>
        private string token;
        private int position;
        private int priority;
        private int depth;
        private double parsedValue;
        /// <summary>
        /// Set by any failing Evaluate call, even a deeply nested one, and only cleared by
        /// TryEvaluate.
        /// </summary>
        private bool hasError;
        private double[] variableValues;

        public ExpressionEvaluator()
        {
            this.variableNames = "";
            // Ten slots, but AddVariable stops once the names reach nine.
            this.variableValues = new double[10];
        }

        public void SetAnswer(double a)
        {
            this.variableValues[0] = a;
        }

        public bool AddVariable(Variable a)
        {
            // A symbol is rejected if it is not exactly one character or if the table is full:
            // with nine names, 9 >= 10 - 1 and the add fails. It is also rejected if it is outside
            // the allowed set or is already present.
            if ((a.Symbol == "") || ((a.Symbol.Length != 1) || ((this.variableNames.Length >= (this.variableValues.Length - 1)) || !this.IsValidSymbol(a.Symbol))))
            {
                return false;
            }
            this.variableNames = this.variableNames + a.Symbol;
            // The value goes at the new symbol's index, so the first variable added lands in slot
            // zero, the same slot SetAnswer writes.
            this.variableValues[this.variableNames.Length - 1] = a.Value;
            return true;
        }

        private bool IsValidSymbol(string a)
        {
            return ((Resources2.StringTable.Get(0x3728).IndexOf(a) != -1) && (this.variableNames.IndexOf(a) == -1));
        }

        public bool UpdateVariable(Variable a)
        {
            if ((a.Symbol == "") || (a.Symbol.Length != 1))
            {
                return false;
            }
            int index = this.variableNames.IndexOf(a.Symbol);
            if (index != -1)
            {
                this.variableValues[index] = a.Value;
                return true;
            }
            return false;
        }

        public struct Variable
        {
            public string Symbol;
            public double Value;
            public Variable(string a, double g)
            {
                this.Symbol = a;
                this.Value = g;
            }
        }

        public bool ClearVariables()
        {
            // Only the names are reset. Old values stay in the array but can no longer be reached,
            // and the next AddVariable overwrites them from slot zero.
            this.variableNames = "";
            return true;
        }

        public bool RemoveVariable(Variable a)
        {
            if ((a.Symbol == "") || (a.Symbol.Length != 1))
            {
                return false;
            }
            int startIndex = this.variableNames.IndexOf(a.Symbol);
            if (startIndex != -1)
            {
                this.variableNames = this.variableNames.Remove(startIndex, 1);
                // Shifts every later value one slot left so that values stay aligned with the
                // shortened name string. For example, removing the middle symbol of three moves
                // values 2 into 1 and 3 into 2.
                for (int i = startIndex; i < (this.variableValues.Length - 1); i++)
                {
                    this.variableValues[i] = this.variableValues[i + 1];
                }
                return true;
            }
            return false;
        }

        public bool TryEvaluate(string a, out double g)
        {
            if (a == "")
            {
                g = 0.0;
                return false;
            }
            // The flag must be cleared here, because Evaluate only ever sets it. A failure
            // anywhere in the recursion makes this return false, while g still holds whatever
            // partial result was computed.
            this.hasError = false;
            g = this.Evaluate(a);
            return !this.hasError;
        }

        public Variable[] GetVariables()
        {
            Variable[] structArray = new Variable[this.variableNames.Length];
            for (int i = 0; i < this.variableNames.Length; i++)
            {
                structArray[i] = new Variable(this.variableNames.Substring(i, 1), this.variableValues[i]);
            }
            return structArray;
        }

        private bool TryGetVariable(string a, out double g)
        {
            int index = this.variableNames.IndexOf(a);
            if (index != -1)
            {
                g = this.variableValues[index];
                return true;
            }
            g = 0.0;
            return false;
        }

        /// <summary>
        /// Returns the index where the running depth returns to zero. If the depth never returns to
        /// zero, it returns the start index g. Depth is the shared field and is reset to zero on
        /// entry.
        /// </summary>
        private int FindClosingParenthesis(string a, int g)
        {
            int closingIndex = g;
            this.depth = 0;
            for (int i = g; i < a.Length; i++)
            {
                string str = a.Substring(i, 1);
                if (str == Resources2.StringTable.Get(0x3740))
                {
                    this.depth++;
                }
                else if (str == Resources2.StringTable.Get(0x5de))
                {
                    this.depth--;
                }
                if (this.depth == 0)
                {
                    closingIndex = i;
                    break;
                }
            }
            return closingIndex;
        }

        private double Factorial(double a)
        {
            double product = 1.0;
            // Only finite whole numbers of zero or more have a result, and anything else yields
            // NaN.
            if ((double.IsInfinity(a) || double.IsNaN(a)) || ((a < 0.0) || ((a % 1.0) != 0.0)))
            {
                return double.NaN;
            }
            // For 5 the product runs 1·1·2·3·4·5 = 120. For 0 the loop never runs, giving 1. The
            // loop stops early once the product overflows to infinity.
            for (double i = 0; (i < a) && !double.IsInfinity(product); i++)
            {
                product *= i + 1;
            }
            return product;
        }

        private double Evaluate(string a)
        {
            if (a.Length != 0)
            {
                // A wrapping group is removed only when the match of the first character is the
                // last character. For a string of length 7 this keeps indexes 1 to 5, while two
                // separate groups side by side stay intact.
                if ((a.Length > 1) && a.StartsWith(Resources2.StringTable.Get(0x3740)) && (this.FindClosingParenthesis(a, 0) == (a.Length - 1)))
                {
                    a = a.Substring(1, a.Length - 2);
                }
                // The parse uses NumberStyles.Float with the app's number format, so a leading
                // sign or an exponent is accepted here before any operator split is tried.
                if (double.TryParse(a, NumberStyles.Float, AppHelper.NumberFormat, out this.parsedValue))
                {
                    return this.parsedValue;
                }
                if ((a.Length == 2) && (a == Resources2.StringTable.Get(0x3746)))
                {
                    return 3.1415926535897931;
                }
                if ((a.Length == 1) && this.TryGetVariable(a, out this.parsedValue))
                {
                    return this.parsedValue;
                }
                // A function call is three name characters, then the group opener at index 3, with
                // its match at the end. The argument is everything between, which starts at index
                // 4 and has length position - 4.
                if ((a.Length > 4) && (a.Substring(3, 1) == Resources2.StringTable.Get(0x3740)))
                {
                    this.position = this.FindClosingParenthesis(a, 3);
                    if (this.position == (a.Length - 1))
                    {
                        this.token = a.Substring(4, this.position - 4);
                        string function = a.Substring(0, 3);
                        if (function == Resources2.StringTable.Get(0x374e))
                        {
                            return Math.Sqrt(this.Evaluate(this.token));
                        }
                        if (function == Resources2.StringTable.Get(0x3758))
                        {
                            // The three trigonometric cases treat the argument as degrees and
                            // convert it with π/180, so an argument of 90 becomes π/2.
                            return Math.Sin((3.1415926535897931 * this.Evaluate(this.token)) / 180.0);
                        }
                        if (function == Resources2.StringTable.Get(0x3762))
                        {
                            return Math.Cos((3.1415926535897931 * this.Evaluate(this.token)) / 180.0);
                        }
                        if (function == Resources2.StringTable.Get(0x376c))
                        {
                            return Math.Tan((3.1415926535897931 * this.Evaluate(this.token)) / 180.0);
                        }
                        if (function == Resources2.StringTable.Get(0x3776))
                        {
                            return Math.Log10(this.Evaluate(this.token));
                        }
                        if (function == Resources2.StringTable.Get(0x3780))
                        {
                            return Math.Abs(this.Evaluate(this.token));
                        }
                        if (function == Resources2.StringTable.Get(0x378a))
                        {
                            return this.Factorial(this.Evaluate(this.token));
                        }
                    }
                }
                // The scan runs from right to left. The opener raises depth and the closer lowers
                // it, so any token inside a group sees nonzero depth and is skipped.
                this.position = 0;
                this.priority = 6;
                this.depth = 0;
                for (int i = a.Length - 1; i > -1; i--)
                {
                    string left = a.Substring(i, 1);
                    if (left == Resources2.StringTable.Get(0x3740))
                    {
                        this.depth++;
                        continue;
                    }
                    if (left == Resources2.StringTable.Get(0x5de))
                    {
                        this.depth--;
                        continue;
                    }
                    // Lower priority numbers win, and each check uses a strict greater-than. A
                    // later, further-left token of the same level therefore never replaces one
                    // already found, and the split lands at the rightmost token of the lowest
                    // level. The left part then holds all earlier tokens of that level, so a chain
                    // of them groups left to right.
                    if ((left == Resources2.StringTable.Get(0x37a6)) && ((this.depth == 0) && (this.priority > 5)))
                    {
                        this.position = i;
                        this.priority = 5;
                        continue;
                    }
                    if ((left == Resources2.StringTable.Get(0x68)) && ((this.depth == 0) && (this.priority > 4)))
                    {
                        this.position = i;
                        this.priority = 4;
                        continue;
                    }
                    if ((left == Resources2.StringTable.Get(0x3680)) && ((this.depth == 0) && (this.priority > 3)))
                    {
                        this.position = i;
                        this.priority = 3;
                        continue;
                    }
                    if ((left == Resources2.StringTable.Get(0x37a0)) && ((this.depth == 0) && (this.priority > 2)))
                    {
                        this.position = i;
                        this.priority = 2;
                        continue;
                    }
                    if ((left == Resources2.StringTable.Get(0x379a)) && ((this.depth == 0) && (this.priority > 1)))
                    {
                        this.position = i;
                        this.priority = 1;
                        continue;
                    }
                    if ((left == Resources2.StringTable.Get(0x3794)) && ((this.depth == 0) && (this.priority > 0)))
                    {
                        this.position = i;
                        this.priority = 0;
                    }
                }
                // A position of 0 means either no token was found or it sits first, and the last
                // index means nothing follows it. Both cases have a missing operand, so both fall
                // through to the error below.
                if ((this.position != 0) && (this.position != (a.Length - 1)))
                {
                    this.token = a.Substring(this.position, 1);
                    string expression = a.Substring(0, this.position);
                    string str4 = a.Substring(this.position + 1);
                    if (this.token == Resources2.StringTable.Get(0x3794))
                    {
                        return (this.Evaluate(expression) + this.Evaluate(str4));
                    }
                    if (this.token == Resources2.StringTable.Get(0x379a))
                    {
                        return (this.Evaluate(expression) - this.Evaluate(str4));
                    }
                    if (this.token == Resources2.StringTable.Get(0x37a0))
                    {
                        return (this.Evaluate(expression) * this.Evaluate(str4));
                    }
                    if (this.token == Resources2.StringTable.Get(0x68))
                    {
                        return (this.Evaluate(expression) / this.Evaluate(str4));
                    }
                    if (this.token == Resources2.StringTable.Get(0x3680))
                    {
                        // IEEERemainder rounds the quotient to the nearest integer rather than
                        // truncating it, so for 5 and 3 it gives 5 − 3·2 = −1.
                        return Math.IEEERemainder(this.Evaluate(expression), this.Evaluate(str4));
                    }
                    if (this.token == Resources2.StringTable.Get(0x37a6))
                    {
                        return Math.Pow(this.Evaluate(expression), this.Evaluate(str4));
                    }
                }
            }
            // Reached for every unrecognised form. It returns 0.0 so that enclosing arithmetic
            // still completes, while the flag makes TryEvaluate report failure.
            this.hasError = true;
            return 0.0;
        }
    }
}
