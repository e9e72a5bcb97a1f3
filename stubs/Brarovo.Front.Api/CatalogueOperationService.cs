using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Modifications;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api
{
    /// <summary>
    /// The host's operations, in memory, over a catalogue file of this form:
    /// <code>
    /// &lt;catalogue&gt;
    ///   &lt;user pin="1234" /&gt;
    ///   &lt;product name="карбонара" /&gt;
    ///   &lt;product name="old dish" active="false" /&gt;
    ///   &lt;section name="Hall"&gt;&lt;table number="1" /&gt;&lt;includes product="карбонара" /&gt;&lt;/section&gt;
    /// &lt;/catalogue&gt;
    /// </code>
    /// A product is active unless it says otherwise; a section includes every product of each name
    /// it lists.
    /// </summary>
    public sealed class CatalogueOperationService : IOperationService
    {
        private readonly Dictionary<string, Guid> userIdsByPin;
        private readonly List<Product> products;
        private readonly List<Section> sections;
        private readonly List<NewOrder> storedOrders = new List<NewOrder>();

        public CatalogueOperationService(string cataloguePath)
        {
            var catalogue = XDocument.Load(cataloguePath).Root;
            userIdsByPin = catalogue.Elements("user").ToDictionary(user => (string)user.Attribute("pin"), user => Guid.NewGuid());
            products = catalogue.Elements("product")
                .Select(product => new Product((string)product.Attribute("name"), (bool?)product.Attribute("active") ?? true))
                .ToList();
            sections = catalogue.Elements("section")
                .Select(section => new Section(
                    (string)section.Attribute("name"),
                    section.Elements("table").Select(table => (ITable)new Table((int)table.Attribute("number"))).ToList(),
                    section.Elements("includes").Select(include => (string)include.Attribute("product")).ToList()))
                .ToList();
        }

        /// <summary>
        /// A copy of the orders stored so far.
        /// </summary>
        public List<NewOrder> StoredOrders
        {
            get
            {
                lock (storedOrders)
                {
                    return storedOrders.ToList();
                }
            }
        }

        public ICredentials AuthenticateByPin(string pin)
        {
            Guid userId;
            if (!userIdsByPin.TryGetValue(pin, out userId))
            {
                throw new AuthenticationException("No user has the PIN given");
            }
            return new Credentials(userId);
        }

        public IEnumerable<IProduct> GetActiveProducts()
        {
            return products.Where(product => product.Active).ToList();
        }

        public IEnumerable<IRestaurantSection> GetIncludedInMenuSectionsByProduct(IProduct product)
        {
            return sections.Where(section => section.ProductNames.Contains(product.Name)).ToList();
        }

        public IEditSession CreateEditSession()
        {
            return new EditSession();
        }

        /// <summary>
        /// Safe to call from many threads at once.
        /// </summary>
        public void SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            if (credentials == null || !userIdsByPin.ContainsValue(credentials.UserId))
            {
                throw new AuthenticationException("The credentials were not issued by this host");
            }
            lock (storedOrders)
            {
                storedOrders.AddRange(((EditSession)editSession).Orders);
            }
        }

        private sealed class Product : IProduct
        {
            public Product(string name, bool active)
            {
                Name = name;
                Active = active;
            }

            public Guid Id { get; } = Guid.NewGuid();

            public string Name { get; }

            public bool Active { get; }
        }

        private sealed class Table : ITable
        {
            public Table(int number)
            {
                Number = number;
            }

            public Guid Id { get; } = Guid.NewGuid();

            public int Number { get; }
        }

        private sealed class Section : IRestaurantSection
        {
            public Section(string name, List<ITable> tables, List<string> productNames)
            {
                Name = name;
                Tables = tables;
                ProductNames = productNames;
            }

            public Guid Id { get; } = Guid.NewGuid();

            public string Name { get; }

            public IEnumerable<ITable> Tables { get; }

            public List<string> ProductNames { get; }
        }

        private sealed class Credentials : ICredentials
        {
            public Credentials(Guid userId)
            {
                UserId = userId;
            }

            public Guid UserId { get; }
        }
    }
}

namespace Brarovo.Front.Api.Exceptions
{
    /// <summary>
    /// A PIN that no user has, or credentials that the host did not issue.
    /// </summary>
    public sealed class AuthenticationException : Exception
    {
        public AuthenticationException(string message)
            : base(message)
        {
        }
    }
}

namespace Brarovo.Front.Api.UI
{
    /// <summary>
    /// The front's log, which this stand-in shows on the console.
    /// </summary>
    public sealed class ConsoleLog : ILog
    {
        public void Info(string message)
        {
            Console.WriteLine(message);
        }
    }
}
