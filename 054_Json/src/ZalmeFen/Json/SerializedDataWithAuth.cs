/*
 * Generic serializable envelope pairing a login and password with a payload of type T; the
 * constructor sets all three values once.
 */
using System;

namespace ZalmeFen.Json
{
    [Serializable]
    public class SerializedDataWithAuth<T>
    {
        public string Login { get; private set; }
        public string Password { get; private set; }
        public T Data { get; private set; }

        public SerializedDataWithAuth(string login, string password, T data)
        {
            Login = login;
            Password = password;
            Data = data;
        }
    }
}
