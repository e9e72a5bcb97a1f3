// Stand-in for the front-end host's plug-in API, assembly Brarovo.Front.Api: the types and members
// that the plug-in calls. The host's work is done for real and in memory by
// CatalogueOperationService (CatalogueOperationService.cs); the host program is
// ../Brarovo.Front.Host.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api
{
    /// <summary>
    /// The plug-in's main class; the host creates it and disposes it when the plug-in asks to shut
    /// down.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface ILog
    {
        void Info(string message);
    }

    /// <summary>
    /// What the host hands the plug-in; the host sets it up before it creates the plug-in.
    /// </summary>
    public static class PluginContext
    {
        private static Action<string> shutdown;

        public static IOperationService Operations { get; private set; }

        public static ILog Log { get; private set; }

        public static void Initialize(IOperationService operations, ILog log, Action<string> shutdownHandler)
        {
            Operations = operations;
            Log = log;
            shutdown = shutdownHandler;
        }

        /// <summary>
        /// Asks the host to stop the plug-in.
        /// </summary>
        public static void Shutdown(string reason)
        {
            shutdown(reason);
        }
    }

    public interface IOperationService
    {
        /// <summary>
        /// Throws AuthenticationException for a PIN that no user has.
        /// </summary>
        ICredentials AuthenticateByPin(string pin);

        IEnumerable<IProduct> GetActiveProducts();

        IEnumerable<IRestaurantSection> GetIncludedInMenuSectionsByProduct(IProduct product);

        IEditSession CreateEditSession();

        /// <summary>
        /// Stores what the session created; throws AuthenticationException for credentials the
        /// host did not issue.
        /// </summary>
        void SubmitChanges(ICredentials credentials, IEditSession editSession);
    }
}

namespace Brarovo.Front.Api.Attributes
{
    /// <summary>
    /// The licence module the host checks before it loads the plug-in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; private set; }
    }
}

namespace Brarovo.Front.Api.Data.Common
{
    public interface IEntity
    {
        Guid Id { get; }
    }
}

namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IProduct : IEntity
    {
        string Name { get; }
    }
}

namespace Brarovo.Front.Api.Data.Organization.Sections
{
    public interface ITable : IEntity
    {
        int Number { get; }
    }

    public interface IRestaurantSection : IEntity
    {
        string Name { get; }

        IEnumerable<ITable> Tables { get; }
    }
}

namespace Brarovo.Front.Api.Data.Security
{
    /// <summary>
    /// Issued by AuthenticateByPin for the signed-in user.
    /// </summary>
    public interface ICredentials
    {
        Guid UserId { get; }
    }
}

namespace Brarovo.Front.Api.Data.Orders
{
    public enum OrderItemCourse
    {
        Unspecified
    }
}

namespace Brarovo.Front.Api.Editors.Stubs
{
    public interface IOrderStub : IEntity
    {
    }

    public interface INewOrderStub : IOrderStub
    {
    }

    public interface IOrderGuestItemStub : IEntity
    {
        string Name { get; }
    }

    public interface INewOrderGuestItemStub : IOrderGuestItemStub
    {
    }

    public interface IOrderProductItemStub : IEntity
    {
        IProduct Product { get; }
    }

    public interface INewOrderProductItemStub : IOrderProductItemStub
    {
    }
}

namespace Brarovo.Front.Api.Editors
{
    /// <summary>
    /// Changes made here reach the host only through SubmitChanges. The optional parameters give
    /// the short forms; a null id gives the new item a new one.
    /// </summary>
    public interface IEditSession
    {
        INewOrderStub CreateOrder(IEnumerable<ITable> tables, Guid? id = null, string comment = null);

        INewOrderGuestItemStub AddOrderGuest(string guestName, IOrderStub order);

        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest,
            Guid? id = null, OrderItemCourse course = OrderItemCourse.Unspecified, string comment = null);

        /// <summary>
        /// Attaches the modifier to a product item of this session; modifierGroup is null for a
        /// modifier outside any group.
        /// </summary>
        void AddOrderModifierItem(int amount, IProduct modifier, IProduct modifierGroup, IOrderStub order, IOrderProductItemStub productItem,
            Guid? id = null, string comment = null);
    }
}
