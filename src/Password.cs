/*
 * Wraps a single string so that activities can declare a Password-typed argument. Strings convert
 * to it and back implicitly, and Parse and TryParse only wrap the given text.
 */
namespace PolicyExecutor
{
    public struct Password
    {
        private string _Password;

        public Password(string str)
        {
            _Password = str;
        }

        public static Password Parse(string str)
        {
            return new Password(str);
        }

        /// <summary>
        /// Never fails: any value, null included, is wrapped and true is returned.
        /// </summary>
        public static bool TryParse(string value, out Password result)
        {
            result = new Password(value);
            return true;
        }

        public static implicit operator Password(string s)
        {
            return new Password(s);
        }

        /// <summary>
        /// This conversion lets activities cast a Password to string before passing it to
        /// EncryptUtil.Decrypt.
        /// </summary>
        public static implicit operator string(Password p)
        {
            return p.PasswordValue;
        }

        public string PasswordValue { get => _Password; set => _Password = value; }

        public override string ToString()
        {
            return this.PasswordValue;
        }

    }
}
