// Stand-in for the DTO converter of the platform's AjaxPro build (AjaxPro.DTOConverter): holds the provider that tells a DTO field's type.
using System;

namespace AjaxPro
{
    public static class DTOConverter
    {
        public static Func<Type, string, Type> DtoFieldTypeProvider { get; set; }
    }
}
