using System;
using System.Web;
using Welbeza.TMS.Services.SecurityService;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Xml.Serialization;
using Welbeza.WebServices;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// Enum for Object Type.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Represents the that the object is an entity object.
        /// </summary>
        ENTITY,

        /// <summary>
        /// Represents that the object is a Comprehensive Search Facet object.
        /// </summary>
        FACET,
    };
}
