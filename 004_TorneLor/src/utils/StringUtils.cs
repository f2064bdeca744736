using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneLor.utility;
using TorneLor.util;

namespace TorneLor.utils
{
	/// <summary>
	/// <para>java.lang.String Additional Utilities</para>
	/// </summary>
	public class StringUtils
	{

    /// <summary>
    /// <para>Tranforma o argumento para string.
    /// Espera-se que os argumentos NULLs e DATE tenham um mapeamento pre definido para serem apresentados na string resultante.
    /// </para>
    /// </summary>
    private static object formatArgument(object value)
    {
        // An object array is also an ICollection, so it still reaches the bracketed list branch
        // below; this cast changes nothing on its own.
        if (value is object[])
        {
            value = (object[]) value;
        }

        if (value == null)
        {
            value = "NULL";
        }
        else if (value is bool?)
        {
            // A boxed bool also matches "bool?", so plain booleans are printed as TRUE or FALSE
            // too.
            value = ((bool?)value).Value ? "TRUE" : "FALSE";
        }
        else if (value is DateTime)
        {
            value = DateUtility.formatSmartDate((DateTime)value);
        }
        else if (value is ICollection)
        {
            // Each element is formatted recursively, so nested collections print as nested
            // brackets, and null elements print as NULL.
            ICollection values = (ICollection)value;
            AStringBuilder buffer = new AStringBuilder();
            bool virgula = false;
            buffer.Append("[");
            IEnumerator i = values.GetEnumerator();
            while (i.MoveNext())
            {
                Object o = i.Current;
                // The separator goes before every element except the first, so an empty collection
                // prints as "[]".
                if (virgula)
                {
                    buffer.Append(", ");
                }
                buffer.Append(formatArgument(o));
                virgula = true;
            }
            buffer.Append("]");
            value = buffer.ToString();
        }

        return value;
    }

    /// <summary>
    /// <para>Retornara uma string com todos bits setados do numero.</para>
    /// 
    /// <para>Exemplos:</para>
    /// <ul>
    ///     <li>number     = 37
    ///     <li>binary     = 0000000000000000000000000100101
    ///     <li>binaryText = "00000000000000000000000000100101"
    /// </ul>
    /// </summary>
    public static String ConvertIntToBinaryString(int number)
    {
    	char[] cb = new char[32];
    	// Bit i is written at position 31 - i, so the most significant bit comes first; 37 gives
    	// 26 zeros followed by "100101".
    	for (int i = 0, j = 32 - 1; i < 32; i++, j--)
    	{
    		// Bit 31 is the sign bit, so a negative number starts with '1', e.g. -1 gives 32 ones.
    		if ((number & (1 << i)) != 0)
    		{
    			cb[j] = '1';
    		}
    		else
    		{
    			cb[j] = '0';
    		}
    	}
    	return new String(cb);
    }

    /// <summary>
    /// Este metodo é o String.format somente que ele tenta resolver 2 pontos:
    /// 1) expressões regulares que contenha  '%' terão problemas com a implementação do java.lang.String.format
    /// 2) para solucionar o problema 1 , todas referências posicionais serão trocadas de %1 para #1, e nesse metodo sera tranformada de volta
    /// pois o formatador do java suporta a formatação '%1' = '#1'
    /// Transformando '%' em '#', evita-se esse bug.
    /// </summary>
    public static string format(String message, params Object[] args)
    {
        // With no arguments the message comes back untouched, so literal braces in it are never
        // seen by String.Format.
        if ((args == null) || (args.Length == 0))
        {
            return message;
        }

        for (int i = 0; i < args.Length; i++)
        {
            // Replacement runs from index 0 upward, so "#1" also matches the start of "#10"; with
            // 11 or more arguments, "#10" gets argument 1 followed by a '0'.
            message = message.Replace("#" + i, formatArgument(args[i]).ToString().Replace("{", "{{").Replace("}", "}}"));
            // Every "{i}" is replaced here already, so String.Format later only sees placeholders
            // with a format spec such as "{0:N2}" and braces left over.
            message = message.Replace("{" + i + "}", formatArgument(args[i]).ToString().Replace("{", "{{").Replace("}", "}}"));
        }

        // The caller's array is overwritten in place with the formatted values, so callers who
        // reuse it after this call see strings instead of the originals.
        for (int i = 0; i < args.Length; i++)
        {
            Object value = args[i];
            value = formatArgument(value);
            args[i] = value;
        }

        // Any leftover unmatched '{' or '}' in the message makes String.Format throw
        // FormatException.
        return String.Format(message, args);
    }

    public static String ToString(Object value)
    {
        if (value == null)
        {
            // Null is shown as NULL, the same text formatArgument uses.
            return "NULL";
        }

        String valueText = null;

        if (value is DateTime)
        {
            valueText = DateFormatter.toLocaleDateTime((DateTime)value);
        }
        else
        {
            valueText = value.ToString();
        }

        return valueText;
    }

    /// <summary>
    /// Implementacao do String.split(text, regex) da classe java.lang.String
    /// </summary>
    public static String[] splitText(string input, char splitter, bool trim, bool csv)
    {
        // A matchStop of 0 never equals a count that has already been incremented, so it means no
        // limit.
        return splitText(input, splitter, trim, 0, csv);
    }

    public static String[] splitText(string input, char splitter)
    {
        // The two-argument overload trims each piece by default.
        return splitText(input, splitter, true, false);
    }

    public static String[] splitText(string input, char splitter, bool trim)
    {
        return splitText(input, splitter, trim, 0, false);
    }

    /// <summary>
    /// <para>Nesse metodo, as seguintes observacoes:
    /// <ul>
    ///     <li>Java tem o comportamento limitar os splits em matchStop. Ex:
    ///             'a;bc;def;g,hij' com limite 2 resulta em 'a'; 'bc;def;g,hij'
    ///     <li>Nesse caso o ultimo split nao separa os valores.
    ///             neste mesmo exemplo, resultado seria 4 resultados: 'a; bc'; 'def'; 'g,hij'
    /// </ul>
    /// </para>
    /// </summary>
    public static String[] splitText(string input, char splitter, bool trim, int matchStop, bool csv)
    {
        // Empty or null input returns null, not an empty array; callers must check for null.
        if ((input == null) || (input.Length == 0))
        {
            return null;
        }

        int matchCount = 0;
        IList<String> result = new List<String>();
        AStringBuilder buffer = new AStringBuilder();
        for (int index = 0; index < input.Length; index++)
        {
            char c = input[index];
            if (c == splitter)
            {
                // With matchStop n there are n split pieces, followed by the raw remainder of the
                // input; e.g. "a;b;c" with limit 1 gives "a" and "b;c".
                matchCount++;
                String value = buffer.ToString();
                if (trim)
                {
                    value = value.Trim();
                }
                result.Add(value);
                buffer = new AStringBuilder();
                if (matchCount == matchStop)
                {
                    // The remainder is added without trimming, even when trim is true.
                    result.Add(input.Substring(index + 1, input.Length - (index + 1)));
                    break;
                }
            }
            else
            {
                buffer.Append(c);
            }
        }

        // The text after the last separator is added unless the limit was reached, so "a;" gives two pieces, "a" and "".
        String valueLast = buffer.ToString();
        if (trim)
        {
            valueLast = valueLast.Trim();
        }
        if ((matchStop <= 0) || (matchCount < matchStop))
        {
            result.Add(valueLast);
        }

        String[] texts = result.ToArray();
        if (csv)
        {
            // Quoted fields are joined again after splitting, so a separator inside quotes does
            // not break a field.
            texts = rebuildCsvSplitValues(texts, splitter);
        }

        return texts;
    }

    private static String[] rebuildCsvSplitValues(String[] values, char splitter)
    {
        if ((values == null) || (values.Length == 0))
        {
            return values;
        }

        List<String> combinedValues = new List<String>();
        IList<String> temporyValues = new List<String>();
        bool needsMerge = false;
        bool needsEndingMerge = false;
        for (int i = 0; i < values.Length; i++)
        {
            String value = values[i];

            // One field that both opens and closes with an odd number of quotes, e.g. "\"a\"",
            // loses only its outer quote pair.
            if (startWithCsvQuotes(value) && endWithCsvQuotes(value))
            {
                value = removeBothHeadTailCharacters(value, 1, 1);
                combinedValues.Add(value);
                needsMerge = false;
                needsEndingMerge = false;
            }
            else
            {
                if (startWithCsvQuotes(value))
                {
                    // A second opening quote before a closing quote flushes the earlier pieces
                    // unmerged and starts over from this one.
                    if (needsMerge)
                    {
                        combinedValues.AddRange(temporyValues);
                        temporyValues.Clear();
                        needsEndingMerge = false;
                    }
                    needsMerge = true;
                }
                else if (endWithCsvQuotes(value))
                {
                    needsEndingMerge = true;
                }

                if (needsMerge)
                {
                    // The piece that opens the quote keeps its quote here; it is removed from the
                    // head only when the pieces are merged.
                    temporyValues.Add(value);
                    if (needsEndingMerge)
                    {
                        AStringBuilder buffer = new AStringBuilder();
                        IEnumerator<String> iterator = temporyValues.GetEnumerator();
                        iterator.MoveNext();
                        String text = iterator.Current;
                        text = removeHeadCharacters(text, 1);
                        buffer.Append(text);
                        while (iterator.MoveNext())
                        {
                            text = iterator.Current;
                            // Every later piece loses one trailing quote when it has one, not only
                            // the closing piece.
                            if (text.EndsWith("\"", StringComparison.Ordinal))
                            {
                                text = removeTailCharacters(text, 1);
                            }
                            // Pieces are joined again with the original separator; a trim already
                            // done on each piece is not undone.
                            buffer.Append(splitter).Append(text);
                        }
                        combinedValues.Add(buffer.ToString());
                        needsMerge = false;
                        needsEndingMerge = false;
                        temporyValues.Clear();
                    }
                }
                else
                {
                    combinedValues.Add(value);
                    needsEndingMerge = false;
                }
            }
        }

        // A quote that never closes leaves its pieces as separate values, still with their quotes.
        if (needsMerge)
        {
            combinedValues.AddRange(temporyValues);
        }

        return combinedValues.ToArray();
    }

    private static bool startWithCsvQuotes(String text)
    {
        int doubleQuotes = 0;
        // Only the run of leading quotes counts; an odd run opens a field, while an even run such
        // as "\"\"" is an escaped quote.
        for (int i = 0, j = text.Length; i < j && text[i] == '"'; i++)
        {
            doubleQuotes++;
        }
        return ((doubleQuotes % 2) != 0);
    }

    private static bool endWithCsvQuotes(String text)
    {
        int doubleQuotes = 0;
        for (int i = 0, j = text.Length; i < j && text[j - i - 1] == '"'; i++)
        {
            doubleQuotes++;
        }
        return ((doubleQuotes % 2) != 0);
    }

    /// <summary>
    /// Remove N caracteres do inicio do texto.
    /// </summary>
    public static String removeHeadCharacters(String text, int characters)
    {
        if (text == null)
        {
            return null;
        }

        // Removing as many characters as the text has, or more, returns an empty string instead of
        // throwing.
        if (text.Length <= characters)
        {
            return "";
        }

        return text.Substring(characters, text.Length - characters);
    }

    /// <summary>
    /// Remove N caracteres do fim do texto.
    /// </summary>
    public static String removeTailCharacters(String text, int characters)
    {
        if (text == null)
        {
            return null;
        }

        if (text.Length <= characters)
        {
            return "";
        }

        return text.Substring(0, text.Length - characters);
    }

    /// <summary>
    /// Remove caracteres do comeco e do fim do texto.
    /// </summary>
    public static String removeBothHeadTailCharacters(String text, int headCharacters, int tailCharacters)
    {
        if (text == null)
        {
            return null;
        }

        // Text no longer than the two cuts together returns empty, so "\"" returns "".
        if (text.Length <= (headCharacters + tailCharacters))
        {
            return "";
        }

        return text.Substring(headCharacters, text.Length - tailCharacters - headCharacters);
    }

    /// <summary>
    /// Retorna a parte do texto informada usando startIndex e endIndex como limites dessa area.
    /// O resultado eh startIndex inclusivo e endIndex exclusivo.
    /// </summary>
    /// <param name="text"> Texto a ser analisado. </param>
    /// <param name="startIndex"> Indice de inicio </param>
    /// <param name="endIndex"> Indice de termino </param>
    /// <returns> Newly create String, or null if text is null or empty. </returns>
    public static String substring(String text, int startIndex, int endIndex)
    {
        String part = null;

        // Null, empty text or an empty or reversed range returns null, not an empty string.
        if ((text != null) && (text.Length > 0) && (endIndex > startIndex))
        {
            int textLength = text.Length;

            if (startIndex < textLength)
            {
                // An end past the text is clamped, so substring("abc", 1, 10) gives "bc"; a
                // negative start still throws.
                if (endIndex > textLength)
                {
                    endIndex = textLength;
                }

                part = text.Substring(startIndex, endIndex - startIndex);
            }
        }

        return part;
    }
	}
}
