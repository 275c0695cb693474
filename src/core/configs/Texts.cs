/*
 * Two localized strings read once from LocalizationManager at class initialization; later language
 * changes leave them unchanged.
 */
namespace core.configs
{
    public class Texts
    {
        //Connect to twitter
        public static readonly string ConnectTwitter= LocalizationManager.DictionaryLanguages["twitterConnect"];

        public static readonly string ClearTwitter= LocalizationManager.DictionaryLanguages["unlinkTwitter"];
    }
}
