using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors.Modifications;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    /// <summary>
    /// Records the orders it creates and what is added to them, for SubmitChanges to store. One
    /// session is used by one thread at a time.
    /// </summary>
    public sealed class EditSession : IEditSession
    {
        internal readonly List<NewOrder> Orders = new List<NewOrder>();

        public INewOrderStub CreateOrder(IEnumerable<ITable> tables, Guid? id = null, string comment = null)
        {
            var order = new NewOrder(id ?? Guid.NewGuid(), tables.ToList(), comment);
            Orders.Add(order);
            return order;
        }

        public INewOrderGuestItemStub AddOrderGuest(string guestName, IOrderStub order)
        {
            var guest = new NewOrderGuest(Guid.NewGuid(), guestName);
            ((NewOrder)order).Guests.Add(guest);
            return guest;
        }

        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest,
            Guid? id = null, OrderItemCourse course = OrderItemCourse.Unspecified, string comment = null)
        {
            var item = new NewOrderProductItem(id ?? Guid.NewGuid(), amount, product, guest, course, comment);
            ((NewOrder)order).ProductItems.Add(item);
            return item;
        }

        public void AddOrderModifierItem(int amount, IProduct modifier, IProduct modifierGroup, IOrderStub order, IOrderProductItemStub productItem,
            Guid? id = null, string comment = null)
        {
            ((NewOrderProductItem)productItem).Modifiers.Add(new NewOrderModifierItem(id ?? Guid.NewGuid(), amount, modifier, modifierGroup, comment));
        }
    }
}

namespace Brarovo.Front.Api.Editors.Modifications
{
    /// <summary>
    /// An order that an edit session created, with its guests and product items.
    /// </summary>
    public sealed class NewOrder : INewOrderStub
    {
        public NewOrder(Guid id, IList<ITable> tables, string comment)
        {
            Id = id;
            Tables = tables;
            Comment = comment;
        }

        public Guid Id { get; }

        public IList<ITable> Tables { get; }

        public string Comment { get; }

        public List<NewOrderGuest> Guests { get; } = new List<NewOrderGuest>();

        public List<NewOrderProductItem> ProductItems { get; } = new List<NewOrderProductItem>();
    }

    public sealed class NewOrderGuest : INewOrderGuestItemStub
    {
        public NewOrderGuest(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }
    }

    public sealed class NewOrderProductItem : INewOrderProductItemStub
    {
        public NewOrderProductItem(Guid id, decimal amount, IProduct product, IOrderGuestItemStub guest, OrderItemCourse course, string comment)
        {
            Id = id;
            Amount = amount;
            Product = product;
            Guest = guest;
            Course = course;
            Comment = comment;
        }

        public Guid Id { get; }

        public decimal Amount { get; }

        public IProduct Product { get; }

        public IOrderGuestItemStub Guest { get; }

        public OrderItemCourse Course { get; }

        public string Comment { get; }

        public List<NewOrderModifierItem> Modifiers { get; } = new List<NewOrderModifierItem>();
    }

    public sealed class NewOrderModifierItem : IEntity
    {
        public NewOrderModifierItem(Guid id, int amount, IProduct modifier, IProduct modifierGroup, string comment)
        {
            Id = id;
            Amount = amount;
            Modifier = modifier;
            ModifierGroup = modifierGroup;
            Comment = comment;
        }

        public Guid Id { get; }

        public int Amount { get; }

        public IProduct Modifier { get; }

        public IProduct ModifierGroup { get; }

        public string Comment { get; }
    }
}
