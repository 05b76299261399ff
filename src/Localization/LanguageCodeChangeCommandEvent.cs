/*
 * Command event that carries a language code and adds it to its base ToString text.
 */
using BRIREVAN.Commands;

namespace BRIREVAN.Localization
{
    public class LanguageCodeChangeCommandEvent : CommandEvent
    {
        public LanguageCode LanguageCode { get; set; }

        public override string ToString()
        {
            return string.Format("{0}, LanguageCode {1}", base.ToString(), LanguageCode);
        }
    }
}
