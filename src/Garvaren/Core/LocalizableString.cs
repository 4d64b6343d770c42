/*
 * Holds one text per supported language and converts implicitly to string, picking the text for a
 * single static language that every instance shares and that SetLanguage changes. The language set
 * before a conversion decides which field that conversion returns.
 */
using UnityEngine;
using Garvaren.Master;

namespace Garvaren.Core{
  [System.Serializable]
  public class LocalizableString {
    [SerializeField] string m_jpn;
    [SerializeField] string m_eng;
    [SerializeField] string m_chn;
    [SerializeField] string m_kor;
    [SerializeField] string m_chn_s;

    public string Jpn { get { return m_jpn; } }
    public string Eng { get { return m_eng; } }
    public string Chn { get { return m_chn; } }
    public string Kor { get { return m_kor; } }
    public string Chn_S { get { return m_chn_s; } }
    public LocalizableString(string jpn, string eng, string chn, string kor, string chn_s = "")
    {
      m_jpn = jpn;
      m_eng = eng;
      m_chn = chn;
      m_kor = kor;
      m_chn_s = chn_s;
    }

    /// <summary>
    /// Static, so one call to SetLanguage switches the text of every LocalizableString at once.
    /// </summary>
    static Language s_language;

    /// <summary>
    /// Converting a null instance throws, since the fields are read off d. A language value with no
    /// case throws NotImplementedException rather than returning an empty text.
    /// </summary>
    public static implicit operator string(LocalizableString d)
    {
      var str_ = "";
      switch (s_language)
      {
        case Language.JPN:
          {
            str_ = d.Jpn;
            break;
          }
        case Language.ENG:
          {
            str_ = d.Eng;
            break;
          }

        case Language.CHN:
          {
            str_ = d.Chn;
            break;
          }
        case Language.KOR:
          {
            str_ = d.Kor;
            break;
          }
        case Language.CHN_S:
          {
            str_ = d.Chn_S;
            break;
          }
        default:
          throw new System.NotImplementedException(
            string.Format("Language '{0}' is not implemented.", s_language)
          );
      }
      return str_;
    }
    public static Language GetLanguage()
    {
      return s_language;
    }

    public static void SetLanguage(Language newLanguage)
    {
      Debug.LogFormat("Language: {0}", newLanguage);
      s_language = newLanguage;
    }
  }
}
