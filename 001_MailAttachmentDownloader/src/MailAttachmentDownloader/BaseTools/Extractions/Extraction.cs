using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MailAttachmentDownloader.BaseTools.Extractions
{
    [Serializable]
    public abstract class Extraction
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(Extraction));

        /// <summary>
        /// The Field to store the extraction in
        /// </summary>
        public string FieldName { get; set; }
        public ExtractionType Type { get; set; }

        /// <summary>
        /// Skip the rule completely if the extraction fails
        /// </summary>
        public bool SkipRuleOnError { get; set; }

        /// <summary>
        /// Apply the given extraction on the data
        /// </summary>
        /// <param name="name">The name to extract for</param>
        /// <param name="bState">The base state</param>
        /// <param name="tState">The transient state holding the data to apply the extraction on</param>
        public abstract object ExtractData(string name, BaseState bState, TransientState tState);
        

        public Extraction(ExtractionType type, string fieldName)
        {
            Type = type;
            FieldName = fieldName;
        }

        /// <summary>
        /// The text a source names: a header or body of the message, the account or folder, the
        /// file name, or the contents of the file named by name.
        /// </summary>
        public static string GetTextToReplace(ExtractionSource source, string name, BaseState bState, TransientState tState)
        {
            string unprocessedInput = string.Empty;
            switch (source)
            {
                case ExtractionSource.EMAIL_FROM: unprocessedInput = tState.m_from; break;
                case ExtractionSource.EMAIL_TO: unprocessedInput = tState.m_to; break;
                case ExtractionSource.EMAIL_CCBCC: unprocessedInput = tState.m_cc; break;
                case ExtractionSource.EMAIL_SUBJECT: unprocessedInput = tState.m_subject; break;
                case ExtractionSource.EMAIL_DATE: unprocessedInput = tState.m_date; break;
                case ExtractionSource.EMAIL_BODY: unprocessedInput = tState.m_body; break;
                case ExtractionSource.EMAIL_BODY_PLAIN_TEXT: unprocessedInput = tState.GetEmailBody(true, false, false) ?? tState.m_body; break;
                case ExtractionSource.EMAIL_FILENAME: unprocessedInput = System.IO.Path.GetFileName(name); break;
                case ExtractionSource.MAILBOX_FOLDER:
                case ExtractionSource.ACCOUNT_FOLDER: unprocessedInput = tState.m_mailboxFolder; break;
                case ExtractionSource.ACCOUNT_EMAIL:
                case ExtractionSource.ACCOUNT_MAILBOX: unprocessedInput = tState.m_accountEmail; break;
                case ExtractionSource.FILE_CONTENTS: unprocessedInput = System.IO.File.Exists(name) ? System.IO.File.ReadAllText(name) : null; break;
            }
            return unprocessedInput;
        }
    }

    [Serializable]
    public class AdvancedExtraction : Extraction
    {
        public AdvancedExtraction(string fieldName, ExtractionSource source) : base(ExtractionType.ADVANCED, fieldName)
        {
            Source = source;
        }

        /// <summary>
        /// Specifies the unprocessed input to use
        /// </summary>
        public ExtractionSource Source { get; set; }

        /// <summary>
        /// I.e js directory/icases_(.+?)_([0-9]+).j
        /// </summary>
        public string SearchRegEx { get; set; }
        /// <summary>
        /// If we match more than one results for the searchregex then this specifies which occurence to extract from
        /// </summary>
        public int SearchOccurrence { get; set; }
        /// <summary>
        /// A string that is followed by searchregex
        /// </summary>
        public string SearchFollowedBy { get; set; }
        /// <summary>
        /// Makes the search case sensitive
        /// </summary>
        public bool SearchCaseSensitive { get; set; }

        /// <summary>
        /// This specifies the amount of text to extract
        /// </summary>
        public ExtractionStrategy ExtractionStrategy { get; set; }
        /// <summary>
        /// This specifies the list of words to search for the end point at, used for the ANY_WORDS
        /// strategy.
        /// </summary>
        public List<string> ExtractionStrategyAnyWordsText { get; set; }
        /// <summary>
        /// This specifies the number of characters to extract from the starting point, used for the NUM_CHARACTERS
        /// strategy.
        /// </summary>
        public int ExtractionStrategyNumberOfCharactersValue { get; set; }

        /// <summary>
        /// Removes the spaces at the end of the data
        /// </summary>
        public bool TransformRemoveSpaces { get; set; }

        /// <summary>
        /// Removes x number of characters from the start. If this value is greater than 0, then
        /// this transformation will occur.
        /// </summary>
        public int TransformRemoveAtStart { get; set; }
        /// <summary>
        /// Removes x number of characters from the end. If this value is greater than 0, then
        /// this transformation will occur.
        /// </summary>
        public int TransformRemoveAtEnd { get; set; }
        /// <summary>
        /// Setting to true will cause to extracted string to be changed to all lower or upper case. If false,
        /// then no changes occur
        /// </summary>
        public bool TransformCase { get; set; }
        /// <summary>
        /// Specifies which characters get case changed
        /// </summary>
        public TransformCaseCharacters TransformCaseCharacters { get; set; }
        /// <summary>
        /// Defines whether a character should be upper case or lower case
        /// </summary>
        public TransformCaseType TransformCaseType { get; set; }
        /// <summary>
        /// Truncates the string at the specified number of characters. If the truncation length causes
        /// an error when in the expression "string.Substring(0, len)" then no truncation occurs
        /// </summary>
        public bool TransformTruncate { get; set; }
        /// <summary>
        /// Specifies the number of characters to truncate at
        /// </summary>
        public int TransformTruncateNumberOfCharacters { get; set; }
        /// <summary>
        /// This defines the data type of the extracted data
        /// </summary>
        public TransformConvertToType TransformConvertToType { get; set; }

        /// <summary>
        /// This restricts the number of decimals if the field is a numerical field. This value is
        /// not checked if the field type is not a numerical field.
        /// </summary>
        public int TransformRestrictNumberOfDecimals { get; set; }

        /// <summary>
        /// A strategy that can be used to validate the extracted data
        /// </summary>
        public ValidationStrategy ValidationStrategy { get; set; }
        /// <summary>
        /// The start of the numerical range if the strat is BETWEEN_NUMBERS
        /// </summary>
        public int ValidationStrategyBetweenStart { get; set; }
        /// <summary>
        /// The end of the numerical range if the strat is BETWEEN_NUMBERS
        /// </summary>
        public int ValidationStrategyBetweenEnd { get; set; }
        /// <summary>
        /// The list of values that the extracted text should be found within if the strat is IN_LIST
        /// </summary>
        public List<string> ValidationStrategyInListEntries { get; set; }

        /// <summary>
        /// What to do if the extraction or validation strats fail
        /// </summary>
        public FailureStrategy FailureStrategy { get; set; }
        /// <summary>
        /// If FailureStrategy is DEFAULT_SET_TO then this is what is set if the
        /// extraction or validation strats fail
        /// </summary>
        public string FailureStrategyDefaultToText { get; set; }

        /// <summary>
        /// After extraction, perform these substitutions on the extracted data
        /// </summary>
        public Dictionary<string, string> TransformSubstitutions { get; set; }

        public override object ExtractData(string name, BaseState bState, TransientState tState)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("CurrentReplacedExtractions: " + string.Join(", ", tState.m_replacedExtractions));
            }

            // Check if we have already extracted from this name
            if (tState.m_replacedExtractions != null && tState.m_replacedExtractions.ContainsKey(FieldName))
            {
                // return the unprocessed input
                return tState.m_replacedExtractions[FieldName];
            }

            // First generate the data that we need to send to ExtractData by checking the input source
            // specified
            string textToReplace = GetTextToReplace(Source, name, bState, tState);

            object extractedData = null;
            if (textToReplace != null)
            {
                // Extract the data
                int length;
                int index;
                extractedData = ExtractData(textToReplace, out index, out length);
                // Save it for later use by other extractions
                tState.AddExtraction(FieldName, extractedData);
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("Applied Extraction: " + textToReplace + " -> " + extractedData);
                logger.Debug("CurrentReplacedExtractions: " + string.Join(", ", tState.m_replacedExtractions));
            }
            return extractedData;
        }

        public object ExtractData(string data, out int startExtractionIndex, out int extractionLength)
        {
            string extraction = string.Empty;
            startExtractionIndex = -1;
            extractionLength = -1;

            try
            {
                int searchIndex = 0;
                if (data == null)
                {
                    // Exception thrown during extraction, handle it
                    return CreateExceptionExtraction(extraction, "The data for extraction was null", data);
                }

                if (SearchRegEx == null)
                {
                    // if searchRegex is null, set it to empty string
                    SearchRegEx = string.Empty;
                }

                // Look for SearchRegEx in data at the specified occurrence
                int searchOccurance = SearchOccurrence <= 1 ? 1 : SearchOccurrence;
                for (int i = 0; i < searchOccurance; i++)
                {
                    if (searchIndex == -1)
                    {
                        break;
                    }
                    searchIndex = FindString(SearchRegEx, data, searchIndex);
                }

                // Check matchedRegexStartIndex is valid
                if (searchIndex == -1)
                {
                    // Failed to match regex, handle it
                    return CreateExceptionExtraction(extraction, "The regex \"" + SearchRegEx +
                                "\" did not match or was not found in data at the specified start position of "
                                + SearchOccurrence + ".", data);
                }

                // Look for SearchFollowedBy in data from matchedRegexStartIndex + SearchRegex.Length;
                if (!string.IsNullOrWhiteSpace(SearchFollowedBy))
                {
                    searchIndex = FindString(SearchFollowedBy, data, searchIndex);
                }

                // Check matchedFollowedByStartIndex is valid
                if (searchIndex == -1)
                {
                    // Failed to find matchedFollowedBy, handle it
                    return CreateExceptionExtraction(extraction, "The following string was not matched or was not found in data: "
                                + SearchFollowedBy, data);
                }

                startExtractionIndex = searchIndex;

                // Calculate the extraction length based on the strategy
                switch (this.ExtractionStrategy)
                {
                    case ExtractionStrategy.END_OF_LINE:
                        int newlineIndex = FindString("\n", data, searchIndex);
                        int carriageReturnIndex = FindString("\r", data, searchIndex);

                        if (newlineIndex == -1)
                        {
                            newlineIndex = Int32.MaxValue;
                        }
                        if (carriageReturnIndex == -1)
                        {
                            carriageReturnIndex = Int32.MaxValue;
                        }

                        int earliest = Math.Min(newlineIndex, carriageReturnIndex);
                        if (earliest == -1 || earliest == Int32.MaxValue)
                        {
                            // whole rest of the email is the extraction
                            extractionLength = data.Length - searchIndex;
                        }
                        else
                        {
                            extractionLength = earliest - searchIndex - 1;
                        }
                        break;
                    case ExtractionStrategy.END_OF_MESSAGE:
                        // the whole message is to be extracted
                        extractionLength = data.Length - searchIndex;
                        break;
                    case ExtractionStrategy.ANY_WORDS:
                        int newEndingIndex = -1;
                        string textToCheck;
                        foreach (string currentSearchText in ExtractionStrategyAnyWordsText)
                        {
                            textToCheck = currentSearchText;
                            int currentEndingIndex = FindString(textToCheck, data, searchIndex);
                            if (currentEndingIndex == -1 && textToCheck.Contains("{se.(.+?)x}"))
                            {
                                textToCheck = textToCheck.Replace("{se.(.+?)x}", "\r");
                                currentEndingIndex = FindString(textToCheck, data, searchIndex);
                            }
                            if (currentEndingIndex != -1)
                            {
                                newEndingIndex = currentEndingIndex - textToCheck.Length;
                                break;
                            }
                        }
                        if (newEndingIndex <= -1)
                        {
                            // Failed to find matchedFollowedBy, handle it
                            return CreateExceptionExtraction(extraction, "The string (or any) were not found in data", data);
                        }
                        // Calculate the length 
                        extractionLength = newEndingIndex - searchIndex;
                        break;
                    case ExtractionStrategy.NUM_CHARACTERS:
                        int charNum = Math.Min(searchIndex + ExtractionStrategyNumberOfCharactersValue, data.Length);
                        extractionLength = charNum - searchIndex;
                        break;
                    default:
                        return CreateExceptionExtraction(extraction, "The extraction strategy entered was not valid", data);
                }

                // Found the data that we are extracting
                extraction = data.Substring(startExtractionIndex, extractionLength);

                // Process transformations

                if (TransformRemoveSpaces)
                {
                    // Remove the proceeding the preceding space
                    int i = startExtractionIndex;
                    for (; i < startExtractionIndex + extractionLength; i++)
                    {
                        // Check if we found something that isn't a whitespace character
                        if (data[i] != ' ' && data[i] != '\t') break;
                    }
                    extractionLength -= (i - startExtractionIndex);
                    startExtractionIndex = i;

                    // Now remove the ending spaces
                    i = (startExtractionIndex + extractionLength - 1);
                    for (; i >= startExtractionIndex; i--)
                    {
                        // Check if we found something that isn't a whitespace character
                        if (data[i] != ' ' && data[i] != '\t') break;
                    }
                    extractionLength = i - startExtractionIndex + 1; // the plus one is to cover the case where we start and end on the same letter.
                    extraction = data.Substring(startExtractionIndex, extractionLength);
                }
                extraction = data.Substring(startExtractionIndex, extractionLength);

                if (TransformRemoveAtStart > 0)
                {
                    int numToRemove = Math.Min(TransformRemoveAtStart, extractionLength);
                    startExtractionIndex += numToRemove;
                    extractionLength -= numToRemove;
                }
                extraction = data.Substring(startExtractionIndex, extractionLength);


                if (TransformRemoveAtEnd > 0)
                {
                    int numToKeep = Math.Max(extractionLength - TransformRemoveAtEnd, 0);
                    extractionLength = numToKeep;
                }
                extraction = data.Substring(startExtractionIndex, extractionLength);


                if (TransformCase)
                {
                    switch (this.TransformCaseCharacters)
                    {
                        case TransformCaseCharacters.ALL_CHARACTERS:
                            extraction = (this.TransformCaseType == TransformCaseType.UPPER_CASE) ? extraction.ToUpperInvariant() : extraction.ToLowerInvariant();
                            break;
                        case TransformCaseCharacters.FIRST_CHARACTER:
                            if (extraction.Length >= 1)
                            {
                                extraction = (this.TransformCaseType == TransformCaseType.UPPER_CASE) ?
                                     char.ToUpperInvariant(extraction[0]) + extraction.Substring(1) :
                                     char.ToLowerInvariant(extraction[0]) + extraction.Substring(1);
                            }
                            break;
                        case TransformCaseCharacters.FIRST_CHARACTER_OF_ALL_WORDS:
                            if (this.TransformCaseType == TransformCaseType.UPPER_CASE)
                            {
                                extraction = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(extraction);
                            }
                            break;
                    }
                }

                if (TransformTruncate)
                {
                    if (TransformTruncateNumberOfCharacters > 0 && extraction.Length > TransformTruncateNumberOfCharacters)
                    {
                        extraction = extraction.Substring(0, TransformTruncateNumberOfCharacters);
                    }
                }

                if (this.TransformSubstitutions != null && this.TransformSubstitutions.Count > 0)
                {
                    foreach (string currentKey in this.TransformSubstitutions.Keys)
                    {
                        extraction = extraction.Replace(currentKey, this.TransformSubstitutions[currentKey]);
                    }
                }

                // Convert to appropriate data type
                object returnResult;
                bool isNumeric;
                try
                {
                    switch (this.TransformConvertToType)
                    {
                        case TransformConvertToType.INTEGER:
                            returnResult = Int32.Parse(extraction);
                            isNumeric = true;
                            break;
                        case TransformConvertToType.DECIMAL:
                            returnResult = Double.Parse(extraction);
                            isNumeric = true;
                            if (TransformRestrictNumberOfDecimals > 0)
                            {
                                returnResult = Math.Round((double)returnResult, TransformRestrictNumberOfDecimals);
                            }
                            extractionLength = returnResult.ToString().Length;
                            break;
                        case TransformConvertToType.STRING:
                        default:
                            returnResult = extraction;
                            isNumeric = false;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    logger.Warn("Failed to convert extracted data into the correct data type", ex);
                    // Exception thrown during extraction, handle it
                    return CreateExceptionExtraction(extraction, "Failed to transform the extracted data into data type: "
                                + this.TransformConvertToType + " due to <" + ex.Message + ">: " + extraction, data);
                }

                // Perform the specified validations
                switch (this.ValidationStrategy)
                {
                    case ValidationStrategy.NOT_BLANK_OR_EMPTY:
                        if (string.IsNullOrWhiteSpace(extraction))
                        {
                            // Exception thrown during extraction, handle it
                            return CreateExceptionExtraction(extraction, "The extracted data was empty", data);
                        }
                        break;
                    case ValidationStrategy.IN_LIST:
                        if (!ValidationStrategyInListEntries.Contains(extraction))
                        {
                            // Exception thrown during extraction, handle it
                            return CreateExceptionExtraction(extraction, extraction + " was not found in the list of acceptable values "
                                + ValidationStrategyInListEntries + ".", data);
                        }
                        break;
                    case ValidationStrategy.BETWEEN_NUMBERS:
                        if (!isNumeric)
                        {
                            // Exception thrown during extraction, handle it
                            return CreateExceptionExtraction(extraction, extraction + " could not be tested to lie between two numbers since it" +
                                " was not numeric", data);
                        }
                        if (Convert.ToDouble(returnResult) < ValidationStrategyBetweenStart || Convert.ToDouble(returnResult) > ValidationStrategyBetweenEnd)
                        {
                            // Exception thrown during extraction, handle it
                            return CreateExceptionExtraction(extraction, extraction + " was not found between " + ValidationStrategyBetweenStart
                                + " and " + ValidationStrategyBetweenEnd, data);
                        }
                        break;
                    case ValidationStrategy.NO_VALIDATION:
                    default:
                        // No need for validation
                        break;
                }
                extraction = returnResult.ToString();
                return returnResult;
            }
            catch (ExtractionFailedException ex)
            {
                throw ex;
            }
            catch (Exception t)
            {
                // Extraction Exception has been thrown, handle it
                logger.Error("Extraction exception: ", t);
                return CreateExceptionExtraction(extraction, "System Exception: " + t.Message, data);
            }
        }

        private object CreateExceptionExtraction(object currentExtractedData, string message, string data)
        {
            switch (this.FailureStrategy)
            {
                case FailureStrategy.DEFAULT_TO:
                    break;
                case FailureStrategy.FAIL_RULE:
                    throw new ExtractionFailedException("Extraction failed for " + FieldName + ": "
                               + (message == null ? string.Empty : message));
                case FailureStrategy.DEFAULT_TO_SOURCE:
                    return DefaultExtraction(currentExtractedData, data);
            }

            // The default strategy, fill in the field with the place holder value
            string defaultToStr = FailureStrategyDefaultToText == null
                                ? string.Empty : FailureStrategyDefaultToText;

            currentExtractedData = DefaultExtraction(currentExtractedData, defaultToStr);

            return currentExtractedData;
        }

        private object DefaultExtraction(object currentExtractedData, string defaultToStr)
        {
            // Convert the extracted data to the correct type
            switch (this.TransformConvertToType)
            {
                case TransformConvertToType.INTEGER:
                    try
                    {
                        currentExtractedData = Int32.Parse(defaultToStr);
                    }
                    catch (Exception)
                    {
                        throw new ExtractionFailedException("Extraction failed for " + FieldName
                            + ": Could not convert default value '" + FailureStrategyDefaultToText + "' to a number");
                    }
                    break;
                case TransformConvertToType.DECIMAL:
                    try
                    {
                        currentExtractedData = Double.Parse(defaultToStr);
                    }
                    catch (Exception)
                    {
                        throw new ExtractionFailedException("Extraction failed for " + FieldName
                            + ": Could not convert default value '" + FailureStrategyDefaultToText + "' to a number");
                    }
                    break;
                case TransformConvertToType.STRING:
                default:
                    currentExtractedData = defaultToStr.ToString();
                    break;
            }
            return currentExtractedData;
        }

        private int FindString(string search, string data, int startAt)
        {
            if (!this.SearchCaseSensitive)
            {
                // Do a case insensitive search
                data = data.ToLowerInvariant();
                search = search.ToLowerInvariant();
            }
            int index = data.IndexOf(search, startAt);
            int endIndex = index + search.Length;

            return index == -1 || endIndex > data.Length ? -1 : endIndex;
        }
    }

    [Serializable]
    public class StandardExtraction : Extraction
    {
        public static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(StandardExtraction));

        /// <summary>
        /// The regualr expression pattern to search for
        /// </summary>
        public string Pattern { get; set; }
        /// <summary>
        /// The replacement string
        /// </summary>
        public string Replacement { get; set; }
        /// <summary>
        /// Whether to extract from the first matched occurence or not
        /// </summary>
        public bool ExtractFirstOccurenceOnly { get; set; }
        /// <summary>
        /// Specifies the source of the unprocessed input
        /// </summary>
        public ExtractionSource Source { get; set; }

        /// <summary>
        /// The constructor for a standard extraction
        /// </summary>
        /// <param name="fieldName">The resulting field</param>
        /// <param name="pattern">The search pattern</param>
        /// <param name="replacement">The replacement pattern</param>
        /// <param name="source">The source of the input</param>
        public StandardExtraction(string fieldName, string pattern, string replacement, ExtractionSource source)
            : base(ExtractionType.STANDARD, fieldName)
        {
            Pattern = pattern;
            Replacement = replacement;
            Source = source;
        }

        /// <summary>
        /// Replaces the pattern in the source's text (only its first match when
        /// ExtractFirstOccurenceOnly) and keeps the result as the field.
        /// </summary>
        public override object ExtractData(string name, BaseState bState, TransientState tState)
        {
            string textToReplace = GetTextToReplace(Source, name, bState, tState);
            if (textToReplace == null)
            {
                return null;
            }
            string extracted;
            if (ExtractFirstOccurenceOnly)
            {
                Match match = Regex.Match(textToReplace, Pattern, RegexOptions.Singleline);
                extracted = match.Success ? match.Result(Replacement) : ExtractData(textToReplace);
            }
            else
            {
                extracted = ExtractData(textToReplace);
            }
            tState.AddExtraction(FieldName, extracted);
            return extracted;
        }

        public string ExtractData(string textToReplace)
        {

            string rts = Regex.Replace(textToReplace, Pattern, Replacement,
                RegexOptions.Singleline);
            //check for and handle errors on failure to extract if they want to halt downloading
            //by default, empty strings are returned on error
            bool extractionFailed = SkipRuleOnError && rts == textToReplace
                || rts == null;

            // Determine what to do if extraction fails
            if (SkipRuleOnError && extractionFailed)
                throw new ExtractionFailedException("Standard Extraction failed for Pattern: "
                     + Pattern + " due to <" + textToReplace);
            else if (extractionFailed)
            {
                // Return empty string
                rts = string.Empty;
            }
            return rts;
        }
    }

    public class ExtractionFailedException : Exception
    {
        public ExtractionFailedException(String message)
            : base(message)
        {
        }
    }
}
