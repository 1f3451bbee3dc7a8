// Zastępstwo (stand-in) usługi reCAPTCHA Google'a (www.google.com/recaptcha/api), z której korzystają Fileserve i Turbobit.
namespace stubs
{
    public partial class Serwer
    {
        Odpowiedz ReCaptcha(Zapytanie z)
        {
            if (z.Sciezka == "/recaptcha/api/challenge")
                return Html("var RecaptchaState = {\n    site : '" + z.Pola["k"] + "',\n    challenge : '" + Losowy(24) + "',\n    timeout : 18000\n};");
            if (z.Sciezka == "/recaptcha/api/image")
                return Obrazek("recaptcha" + z.Pola["c"]);
            return null;
        }

        /// <summary>
        /// Czy odpowiedź z formularza pasuje do kodu z obrazka zadania reCAPTCHA.
        /// </summary>
        bool SprawdzReCaptcha(Zapytanie z)
        {
            return Sprawdz("recaptcha" + z.Pola["recaptcha_challenge_field"], z.Pola["recaptcha_response_field"]);
        }
    }
}
