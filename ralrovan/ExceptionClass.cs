namespace ralrovan
{
    public static class ExceptionClass
    {
        public static string strBadUserNameOrPassword = "Niepoprawna nazwa użytkownika lub hasło";
        public static string strTokenError = "Błędnie przepisany kod z obrazka";
        public static string strUnknownError = "Nieznany błąd";
        public static string strExceedLimit = "Przekroczono limit pobierania";
        public static string strSendingError = "Błąd wysyłania pliku";
    }
}
