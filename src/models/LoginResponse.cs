/*
 * Holds a login reply: a success flag and a payload with the user's data.
 */
using System;

namespace TorneLor.models
{
    public class LoginResponse
    {
        public Boolean success { get; set; }
        public LoginResponsePayload payload { get; set; }
    }
}
