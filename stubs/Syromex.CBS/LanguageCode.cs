// Replacement for the language codes and program information of the maker's library (Syromex.CBS).
using System.Windows.Forms;

namespace Syromex.CBS
{
    public enum LanguageCode
    {
        KVDEFAULT,
        ENG,
        JPN,
        DEU,
        FRA,
        ESP,
        ITA,
        CHS,
        CHT
    }

    public static class ProgramInfo
    {
        public static string GetExecutablePath()
        {
            return Application.ExecutablePath;
        }
    }
}
