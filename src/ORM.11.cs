namespace SoldeVex.PriveBex.Business.ORM
{
    using System.Timers;
    using Data.Access;
    using Data.Core;
    using System.Configuration.Provider;
    using Data.Element;
    using Core.Util;
    using AuthorizationObject;
    using Common;

    public partial class ORM
    {
    }
}
