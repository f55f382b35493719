/*
 * Wraps an English source string and lazily looks up its translation through Language.Get. The
 * result is cached together with the language and source it came from, so a change of language or
 * source string triggers a fresh lookup. When the lookup gives nothing, the source text is used
 * instead.
 */
using System;

[Serializable]
public class LocalizedString  
{
   private string m_lastString;
   private string m_localized;
   private LanguageCode m_lang;

   public string m_string = string.Empty;
   private string m_category = "default";
   
   public LocalizedString()
   {
      m_localized = null;
   }
   
   public LocalizedString(string inString, string inCategory)
   {
      m_string = inString;
      m_localized = null;
      m_category = inCategory;
   }

   public LocalizedString(string inString)
   {
      m_string = inString;
      m_localized = null;
   }

   public string Category
   {
      get
      {
         return m_category;
      }
   }

   public void SetString(string inString)
   {
      m_string = inString;
      m_localized = null;
   }
   
   public override string ToString()
   {
      if (m_string == null) return string.Empty;
      LanguageCode langCode = Language.CurrentLanguage();
      if (langCode == LanguageCode.EN)
      {
         // English is by default
         return m_string;
      }
      else
      {
         // m_string is public and can change without SetString, so the cache is also checked
         // against m_lastString.
         if (m_localized == null || langCode != m_lang || m_lastString != m_string)
         {
            // haven't fetched this string yet
            m_localized = null;
            string lstring = Language.Get(m_string);
            // A null or empty lookup leaves m_localized null, so the source text is returned and
            // the lookup runs again on the next call.
            if (lstring != null && lstring.Length > 0)
            {
               m_lastString = m_string;
               m_localized = lstring;
               m_lang = langCode;
            }
         }
         if (m_localized != null) return m_localized;
      }
      
      return m_string;
   }
   
   /// <summary>
   /// The hash comes only from the source text, so it is the same in every language.
   /// </summary>
   public override int GetHashCode()
   {
      if (m_string == null) return 0;
      return m_string.GetHashCode();
   }
   
   public static implicit operator string(LocalizedString lstring)
   {
      // A null LocalizedString converts to an empty string.
      if (object.ReferenceEquals(lstring, null) || lstring.m_string == null) return string.Empty;
      return lstring.ToString();
   }
}
