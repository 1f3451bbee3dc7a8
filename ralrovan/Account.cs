namespace ralrovan
{
    public class Account
    {
        public string host = "", login = "", haslo = "", info = "";

        public Account()
        {
        }

        public Account(string host, string login, string haslo)
        {
            this.host = host;
            this.login = login;
            this.haslo = haslo;
        }
    }
}
