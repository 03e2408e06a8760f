/*
 * Authorization attribute that applies the "BasicAuthentication" policy to whatever it marks.
 */
#region Using
using Microsoft.AspNetCore.Authorization;
#endregion

namespace App.Authentication
{
    public class BasicAuthorizeAttribute : AuthorizeAttribute
    {
        public BasicAuthorizeAttribute()
        {
            Policy = "BasicAuthentication";
        }
    }
}
