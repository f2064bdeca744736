/*
 * Wraps an array of string parameters and reads them by position. Int and double requests are
 * parsed through MathUtil, and other types use the raw string. An index past the end, or a null
 * array, gives default(T) or false instead of an error. getSubParameter reads one piece of a
 * parameter that has been split on a separator.
 */
using TorneLor.util;
using TorneLor.utility;
using System;
using System.Linq;

namespace FidoUniversal.utility
{
    public class ScheduleParameters
    {
        /// <summary>
        /// Holds the array reference as passed in. A null array is allowed and reads as length 0.
        /// </summary>
        internal string[] parameters;

        public ScheduleParameters(string[] parameters)
        {
            this.parameters = parameters;
        }

        public virtual int ParametersLength
        {
            get
            {
                if (parameters != null)
                {
                    return parameters.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        public virtual T getParameter<T>(int index)
        {
            T outValue = default(T);
            Type type = typeof(T);

            if (parameters != null && parameters.Length > index)
            {
                string parameterValue = parameters[index];
                object internalValue = parameterValue;

                // Only int and double, nullable or not, are parsed; any other T receives the raw
                // string.
                if (type == typeof(int?) || type == typeof(int))
                {
                    internalValue = MathUtil.parseInteger(parameterValue);
                }
                else if (type == typeof(double?) || type == typeof(double))
                {
                    internalValue = MathUtil.parseDouble(parameterValue);
                }

                // A failing cast returns default(T). Asking for bool, for example, cannot unbox a
                // string and so yields false.
                try
                {
                    outValue = (T)internalValue;
                }
                catch (Exception)
                {
                    outValue = default(T);
                }
            }

            return outValue;
        }

        public virtual bool containsText(int index, string text)
        {
            // A case-sensitive substring test, whereas hasTextParameter requires a whole,
            // case-insensitive match.
            return parameters != null && parameters.Length > index && parameters[index].Contains(text);
        }

        public virtual T getSubParameter<T>(int index, string splitter, int subIndex)
        {
            T outValue = default(T);
            Type type = typeof(T);


            if (parameters != null && parameters.Length > index)
            {
                string parameterValue = parameters[index];
                // A parameter without the splitter yields default(T) even for subIndex 0. For
                // example, "3;7" split on ";" with subIndex 1 gives 7 for an int request.
                if ((parameterValue != null) && (parameterValue.Contains(splitter)))
                {
                    string[] subParams = StringUtility.splitAll(parameterValue, splitter, true);
                    if (subParams.Length > subIndex)
                    { 
                        string subVal = subParams[subIndex];

                        // Types other than int and double stay strings here, but ChangeType below
                        // can still convert them, so a long request for "42" gives 42.
                        object internalValue = subVal;

                        if (type == typeof(int?) || type == typeof(int))
                        {
                            internalValue = MathUtil.parseInteger(subVal);
                        }
                        else if (type == typeof(double?) || type == typeof(double))
                        {
                            internalValue = MathUtil.parseDouble(subVal);
                        }
                        

                        try
                        {
                            // Convert.ChangeType is used here, unlike getParameter. ChangeType
                            // does not accept a Nullable type, so the underlying type is used.
                            outValue = (T)Convert.ChangeType(internalValue, Nullable.GetUnderlyingType(type) ?? type);
                        }
                        catch (Exception)
                        {
                            outValue = default(T);
                        }
                    }
                }
            }

            return outValue;
        }

        public virtual bool hasTextParameter(int index, string text)
        {
            bool containsText = false;

            if (parameters != null && parameters.Length > index)
            {
                string parameterValue= parameters[index];

                // The comparison uses OrdinalIgnoreCase, so "YES" matches "yes", and a null entry
                // gives false.
                containsText = (parameterValue != null) && parameterValue.Equals(text, StringComparison.OrdinalIgnoreCase);
            }

            return containsText;
        }

    }
}
