using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery
{
    class DeliveryOrderItemRecords : BindingList<OrderItemPersonRecord>
    {
        private PersonRecord rootRecord;

        public event Action SumChanged = () => { };

        public void ReplaceItems(OrderItemPersonRecord oldItem, OrderItemPersonRecord newItem, bool splitBetweenPersons)
        {
            // Changes run inside the bulk wrapper so that the list raises one refresh for the
            // whole replace rather than one per insert and remove.
            using (this.GetBulkWrapper())
            {
                // удалить пустую запись если она есть
                var emptyRecord = this.OfType<OrderItemRecord>().SingleOrDefault(r => r.IsEmpty);
                // The old item is skipped because it is removed just below; removing it here would
                // make IndexOf return -1 for the insert position.
                if (emptyRecord != null && emptyRecord != oldItem)
                    Remove(emptyRecord);

                // The parent is copied before the old item is removed, so the new item stays under
                // the same guest at the same place.
                newItem.ParentId = oldItem.ParentId;

                var idxOfOldItem = IndexOf(oldItem);
                RemoveItem(oldItem);

                // The new item and all its children go in as a block at the old item's index,
                // keeping the group together in display order.
                AddItemWithChildren(newItem, idxOfOldItem);

                // If the replaced item was the empty row, this makes sure its guest gets a new
                // input row.
                AddEmptyIfNotExists(oldItem.Person, splitBetweenPersons);
            }
            // Raised outside the bulk wrapper, so listeners read the list only after it has been
            // fully updated.
            SumChanged();
        }

        private void RemoveItemWithChildren(OrderItemPersonRecord item)
        {
            if (item is IOrderItemTreeGroup)
            {
                ((IOrderItemTreeGroup)item).GetAllChildren().ForEach(i => Remove((OrderItemPersonRecord)i));
            }
            Remove(item);
        }

        private int AddItemWithChildren(OrderItemPersonRecord newItem, int currentIndex)
        {
            // Children are inserted right after the parent; the returned index is the first
            // position after the whole group.
            Insert(currentIndex++, newItem);

            if (newItem is IOrderItemTreeGroup)
            {
                ((IOrderItemTreeGroup)newItem).GetAllChildren().ForEach(c => Insert(currentIndex++, (OrderItemPersonRecord)c));
            }

            return currentIndex;
        }

        /// <summary>
        /// Добавляет новую пустую запись если она не существует
        /// </summary>
        /// <returns>Новую пустая запись или null если она существует</returns>
        [CanBeNull]
        public OrderItemRecord AddEmptyIfNotExists(PersonRecord personRecord, bool splitBetweenPersons)
        {
            // This only checks the given person's empty row. AddEmptyItemRecord performs the same
            // check again and also returns null when one exists.
            return this.OfType<OrderItemRecord>().Any(i => i.IsEmpty && i.Person.Equals(personRecord)) ? null : AddEmptyItemRecord(personRecord, splitBetweenPersons);
        }

        public void AddEmptyIfNotExists([CanBeNull] string customerSurname, [CanBeNull] string customerName, bool splitBetweenPersons)
        {
            // This overload does not look for an existing empty row itself; AddEmptyItemRecord
            // still declines to add a second one for the same person.
            AddEmptyItemRecord(GetFirstPerson(customerSurname, customerName), splitBetweenPersons);
        }

        /// <summary>
        /// Возвращает пустую запись.
        /// </summary>
        /// <returns>Пустую запись.</returns>
        public OrderItemRecord GetCurrentEmptyRecord()
        {
            return this.OfType<OrderItemRecord>().Single(i => i.IsEmpty);
        }

        /// <summary>
        /// Удалить элемент из коллекции
        /// </summary>
        /// <param name="record">Удаляемый элемент</param>
        public void RemoveItem(OrderItemPersonRecord record)
        {
            using (this.GetBulkWrapper())
            {
                if (record is CompoundOrderItemRecord compoundOrderItemRecord)
                {
                    // The components of a compound dish are removed together with their own
                    // children before the compound record is removed.
                    RemoveItemWithChildren(compoundOrderItemRecord.PrimaryComponent);

                    if (compoundOrderItemRecord.SecondaryComponent != null)
                    {
                        RemoveItemWithChildren(compoundOrderItemRecord.SecondaryComponent);
                    }
                }

                RemoveItemWithChildren(record);
            }
        }

        /// <summary>
        /// Удалить модификатор из коллекции
        /// </summary>
        /// <param name="modifierRecord">Удаляемый модификатор</param>
        public void RemoveModifier(OrderItemModifierRecord modifierRecord)
        {
            // Single throws if the parent is missing or its id appears twice. The cast assumes
            // that a modifier's parent is always a product record.
            var parent = (OrderItemParentProductRecord)this.OfType<OrderItemRecordBase>().Single(r => r.Id == modifierRecord.ParentId);

            // A modifier hidden at default amount stays in the list with amount 0 instead of being
            // removed.
            if (modifierRecord.HideIfDefaultAmount)
            {
                modifierRecord.Amount = 0;
            }
            else
            {
                // The modifier is removed both from the parent's child list and from this list, so
                // that the two stay in step.
                parent.Children.Remove(modifierRecord);
                Remove(modifierRecord);
            }
        }

        /// <summary>
        /// Удаление всех продуктов не попавших в заказ.
        /// </summary>
        public void RemoveAllButFilledProducts()
        {
            // The loop walks backwards so that RemoveAt does not shift the indexes still to be
            // visited. Person rows are not OrderItemRecordBase, so they are removed too.
            for (int i = Count - 1; i >= 0; i--)
            {
                var result = this[i] as OrderItemRecordBase;
                if (result == null || result.IsEmpty)
                    RemoveAt(i);
            }
        }

        /// <summary>
        /// Существует ли распечатанные продукты
        /// </summary>
        public bool HasPrintedItems => this.OfType<OrderItemRecord>().Any(i => i.IsPrinted);

        /// <summary>
        /// Существуют ли неудаленные и распечатанные продукты
        /// </summary>
        public bool HasPrintedNotDeletedItems => this.OfType<OrderItemRecord>().Any(i => !i.IsDeleted && i.IsPrinted);

        /// <summary>
        /// Вернуть количество распечатанных продуктов в чеке
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfPrintedItems()
        {
            return this.OfType<OrderItemRecord>().Count(i => !i.IsDeleted && i.IsPrinted);
        }

        /// <summary>
        /// Получить OrderItemPersonRecord по Guid, возвращает null если элемент не найден
        /// </summary>
        /// <param name="id">Guid</param>
        /// <returns>Результат</returns>
        public OrderItemPersonRecord this[Guid id] =>
            this.FirstOrDefault(i => i.Id == id);

        /// <summary>
        /// Получить все элементы с модификаторами (без составных блюд и комбо)
        /// </summary>
        /// <returns>Список элементов</returns>
        public IEnumerable<OrderItemRecordBase> GetAllItemsAndModifiers()
        {
            return this.OfType<OrderItemRecordBase>().Where(i => !(i is CompoundOrderItemRecord) && !(i is ComboOrderItemRecord));
        }

        public IEnumerable<OrderItemRecordBase> GetAllItemsAndModifiersWithProduct()
        {
            return this.OfType<OrderItemRecordBase>().Where(i =>
                !(i is CompoundOrderItemRecord) && !(i is ComboOrderItemRecord) && !i.IsEmpty);
        }

        public IEnumerable<OrderItemRecord> GetAllItems()
        {
            return this.OfType<OrderItemRecord>();
        }

        public IEnumerable<OrderItemRecord> GetAllNotDeletedItems()
        {
            return this.OfType<OrderItemRecord>().Where(i => !i.IsDeleted && !i.IsEmpty);
        }

        /// <summary>
        /// Получить все элементы с дочерними (без модификаторов)
        /// </summary>
        /// <returns>Список элементов</returns>
        public IEnumerable<OrderItemRecordBase> GetAllItemsWithChildren()
        {
            // Compound components and combo children are dropped, so that each dish is listed once
            // through its top-level record.
            return
            this.Where(i => i is OrderItemRecord || i is CompoundOrderItemRecord || i is ComboOrderItemRecord)
    .Except(this.OfType<CompoundItemComponentRecord>())
             .Except(this.OfType<ComboOrderItemRecord>().SelectMany(cr => cr.Children))
                .Cast<OrderItemRecordBase>()
                .ToList();
        }

        /// <summary>
        /// Получить все элементы на сохранение, без компонентов составных блюд
        /// </summary>
        /// <returns>Список элементов на сохранение</returns>
        public IEnumerable<OrderItemRecordBase> GetAllItemsForSave()
        {
            // Combo records are not included in the save list, and compound components are
            // excluded as well.
            return
                this.Where(i => i is OrderItemRecord || i is CompoundOrderItemRecord)
                .Except(this.OfType<CompoundItemComponentRecord>())
                .Cast<OrderItemRecordBase>()
                .ToList();
        }

        /// <summary>
        /// Вернуть все не удаленные элементы заказа за исключением голов персон и пустых.
        /// </summary>
        /// <returns> Список элементов </returns>
        public IEnumerable<OrderItemRecordBase> GetAllNotDeletedItemsWithChildren()
        {
            return GetAllItemsWithChildren().Where(i => !i.IsDeleted && !i.IsEmpty);
        }

        /// <summary>
        /// Получить все не удалённые модификаторы
        /// </summary>
        /// <returns></returns>
        public IEnumerable<OrderItemModifierRecord> GetAllNotDeletedModifier()
        {
            return this.OfType<OrderItemModifierRecord>().Where(i => !i.IsDeleted && !i.IsEmpty);
        }

        /// <summary>
        /// Вернуть все не удаленные и распечатанные элементы заказа.
        /// </summary>
        /// <returns> Список элементов </returns>
        public IEnumerable<OrderItemRecord> GetPrintedNotDeletedItems()
        {
            return this.OfType<OrderItemRecord>().Where(i => !i.IsDeleted && i.IsPrinted);
        }

        public IEnumerable<PersonRecord> GetAllGuests()
        {
            return this.OfType<PersonRecord>();
        }

        /// <summary>
        /// Добавить гостя. 
        /// </summary>
        /// <returns></returns>
        private PersonRecord AddPersonRecord(string personName)
        {
            var personRecord = new PersonRecord(personName, RootRecord.Id, false);
            Add(personRecord);
            return personRecord;
        }

        /// <summary>
        /// Добавить гостя. 
        /// </summary>
        /// <returns></returns>
        public PersonRecord AddPersonRecord(string customerSurname, string customerName)
        {
            string itemName;
            if (string.IsNullOrWhiteSpace(customerSurname) && string.IsNullOrWhiteSpace(customerName))
            {
                // The number is the count of existing guests plus one. With two guests already
                // present, the new one gets the number 3.
                var guestsCount = this
                    .OfType<PersonRecord>()
                    .Count(person => !person.IsRoot) + 1;
                itemName = string.Format(Resources.GuestWithNumber, guestsCount);
            }
            else
            {
                // Trim removes the extra spaces the format leaves when one of the two names is
                // blank.
                itemName = string.Format(Resources.DeliveryCustomerNameSurnameFormat, customerSurname, customerName)
                    .Trim();
            }

            return AddPersonRecord(itemName);
        }

        /// <summary>
        /// Добавляет указанное количество гостей в таблицу заказа (для распределения между гостями)
        /// при необходимости создает головы новых гостей
        /// </summary>
        /// <param name="count">количество добавляемых гостей</param>
        public void AddPersonRecords(int count, [CanBeNull] string customerSurname, [CanBeNull] string customerName)
        {
            var firstAdd = true;
            // This is checked once before the loop. Only the first guest added to an order that
            // has no guests takes the customer's name; the rest are numbered.
            var isOnlyRootExists = this.OfType<PersonRecord>().All(person => person.IsRoot);
            while (count-- > 0)
            {
                if (isOnlyRootExists && firstAdd)
                {
                    AddPersonRecord(customerSurname, customerName);
                }
                else
                {
                    AddPersonRecord(null, null);
                }
                firstAdd = false;
            }
        }

        /// <summary>
        /// Консолидировать блюда при удалении гостя, отдав их последнему по списку.
        /// И удалить последнего гостя в списке.
        /// </summary>
        /// <param name="count">Кол-во удаляемых гостей</param>
        /// <param name="splitBetweenPersons"></param>
        /// <param name="customerName"></param>
        /// <param name="customerSurname"></param>
        public void DeletePersonRecords(int count, bool splitBetweenPersons, [CanBeNull] string customerSurname, [CanBeNull] string customerName)
        {
            while (count-- > 0)
            {
                // A guest with no filled dishes is deleted first, taking the last such guest in
                // list order. When splitting between persons, only such guests may go, and the
                // loop stops once none is left.
                var personRecordToDelete = this.OfType<PersonRecord>().LastOrDefault(p => !p.IsRoot && this.OfType<OrderItemParentProductRecord>().All(i => i.IsEmpty || !i.Person.Equals(p)));
                if (!splitBetweenPersons && personRecordToDelete == null)
                    personRecordToDelete = this.OfType<PersonRecord>().LastOrDefault(p => !p.IsRoot);
                if (personRecordToDelete == null)
                    return;

                if (!splitBetweenPersons)
                {
                    foreach (var parent in this.OfType<OrderItemParentProductRecord>().Where(i => i.Person.Equals(personRecordToDelete)).ToArray())
                    {
                        // Dishes pass to the last remaining guest other than the one being
                        // deleted. If none remains, a new guest is created from the customer name,
                        // so the dishes always keep an owner.
                        parent.Person = GetOrAddLastPerson(customerSurname, customerName, personRecordToDelete);
                    }
                }

                // GetCurrentEmptyRecord uses Single, so this throws when there is no empty record
                // or when there is more than one; callers must keep exactly one empty row in the
                // list.
                var emptyRecord = GetCurrentEmptyRecord();
                if (emptyRecord.Person.Equals(personRecordToDelete))
                {
                    // The moved empty row goes to the nearest person above the deleted one. Last
                    // throws if there is none, which relies on the root record sitting earlier in
                    // the list than every guest.
                    var lastPersonRecord = this.OfType<PersonRecord>().Last(person => IndexOf(person) < IndexOf(personRecordToDelete));
                    emptyRecord.ParentId = lastPersonRecord.Id;
                }

                // The person row is removed only after its dishes and the empty row have been
                // moved off it, so no item is left pointing at a missing parent.
                Remove(personRecordToDelete);
            }
        }

        /// <summary>
        /// Перемещает пустую запись на новую созданную голову после удаления головы текущей. 
        /// </summary>
        /// <param name="record">Запись с головой, которую удалили.</param>
        public void MoveEmptyItemRecordToAnotherPerson(OrderItemPersonRecord record)
        {
            var deletedPersonRecord = record.Person;
            // Если у головы уже есть пустая запись, то ничего делать не нужно.
            var isExistsEmptyRecord = this.OfType<OrderItemRecord>().Any(i => i.Person.Equals(deletedPersonRecord) && i.IsEmpty);
            if (!isExistsEmptyRecord)
            {
                // Empty rows of other persons are dropped so that only one empty input row
                // remains.
                this.RemoveAll(i => i is OrderItemRecord && ((OrderItemRecord) i).IsEmpty && !i.Person.Equals(deletedPersonRecord));
                var newFreeRecord = new OrderItemRecord(deletedPersonRecord);
                var personAfterDeletedPerson =
                    this.FirstOrDefault(i => i is PersonRecord && IndexOf(i) > IndexOf(deletedPersonRecord));
                if (personAfterDeletedPerson != null)
                    Insert(IndexOf(personAfterDeletedPerson), newFreeRecord);
                else
                    Add(newFreeRecord);
            }
        }

        /// <summary>
        /// Получение предыдущей головы заказа
        /// </summary>
        /// <returns></returns>
        public int PositionPrevPerson(PersonRecord personRecord)
        {
            var person = this.OfType<PersonRecord>()
                .LastOrDefault(i => IndexOf(i) < IndexOf(personRecord) && !i.IsRoot);
            // When there is no earlier guest, the result is 0 and not -1.
            return person == null ? 0 : IndexOf(person);
        }

        /// <summary>
        /// Получение следующей головы заказа
        /// </summary>
        /// <returns></returns>
        public int? PositionNextPerson(PersonRecord personRecord)
        {
            int? position = null;
            var person = this.OfType<PersonRecord>()
                .FirstOrDefault(i => IndexOf(i) > IndexOf(personRecord) && !i.IsRoot);
            if (person != null)
                position = IndexOf(person);
            return position;
        }

        /// <summary>
        /// Получить позицию для добавления OrderItemRecord для указанного PersonRecord
        /// </summary>
        /// <param name="personRecord">PersonRecord для которого нужно найти позицию в коллекции</param>
        /// <returns>Если пустой OrderItemRecord для указанного PersonRecord существует возвращает его индекс, иначе если существует следующий PersonRecord возвращает его индекс, иначе возвращает -1.</returns>
        public int PositionToInsertOrderItem(PersonRecord personRecord)
        {
            var emptyItemRecord = this.OfType<OrderItemRecord>().FirstOrDefault(i => i.Person.Equals(personRecord) && i.IsEmpty);
            if (emptyItemRecord != null)
                return IndexOf(emptyItemRecord);

            var person = this.OfType<PersonRecord>()
                .FirstOrDefault(i => IndexOf(i) > IndexOf(personRecord));
            if (person != null)
                return IndexOf(person);
            else
                return -1;
        }

        /// <summary>
        /// Добавить пустую запись по товару.
        /// Если такая запись уже существует, то новая не создается.
        /// </summary>
        /// <param name="personRecord">Запись с головой гостя.</param>
        /// <param name="splitBetweenPersons"></param>
        /// <returns>Добавленная пустая запись или null, если такая уже существует.</returns>
        public OrderItemRecord AddEmptyItemRecord(PersonRecord personRecord, bool splitBetweenPersons)
        {
            if (!this.OfType<OrderItemRecord>().Any(i => i.Person.Equals(personRecord) && i.IsEmpty))
            {
                var freeRecord = new OrderItemRecord(personRecord);
                if (!splitBetweenPersons)
                    freeRecord.ParentId = RootRecord.Id;

                // For the root person, no next person matches, so the row is always appended at
                // the end of the list.
                var nextPersonExists = this.OfType<PersonRecord>().FirstOrDefault(i => IndexOf(i) > IndexOf(personRecord) && !personRecord.Equals(rootRecord));
                if (nextPersonExists != null)
                    Insert(IndexOf(nextPersonExists), freeRecord);
                else
                    Add(freeRecord);
                return freeRecord;
            }
            return null;
        }

        /// <summary>
        /// Количество гостей (без головы корневого блюда)
        /// </summary>
        public int CountPersons => this.OfType<PersonRecord>().Count(i => !i.IsRoot);

        public int CountPersonsWithOrderItems =>
            this.OfType<OrderItemParentProductRecord>().Where(i => !i.IsEmpty && !i.Person.IsRoot).Select(i => i.Person).Distinct().Count();

        /// <summary>
        /// Существует ли хоть одна пустая запись, куда можно добавить товар.
        /// </summary>
        public bool ExistsEmptyRecord => this.OfType<OrderItemParentProductRecord>().Any(i => i.IsEmpty);

        public bool PersonHasEmptyRecord(PersonRecord personRecord)
        {
            return this.OfType<OrderItemParentProductRecord>().Any(i => i.Person.Equals(personRecord) && i.IsEmpty);
        }

        /// <summary>
        /// Возвращает головной элемент (не выводится в интерфейс)
        /// </summary>
        public PersonRecord RootRecord
        {
            get
            {
                // The root record is created lazily on first access, with an empty Guid parent,
                // and is added to the list at that moment.
                if (rootRecord == null)
                {
                    rootRecord = new PersonRecord(Resources.Order, Guid.Empty, true);
                    Add(rootRecord);
                }
                return rootRecord;
            }
        }

        /// <summary>
        /// Возвращает первую персону
        /// </summary>
        public PersonRecord GetFirstPerson()
        {
            // First throws if the order has no guests yet; the overload that takes names creates
            // one instead.
            return this.OfType<PersonRecord>().First(p => !p.IsRoot);
        }

        /// <summary>
        /// Возвращает первую персону.
        /// Если персон нет, то добавляет персону с указанными именем и фамилией.
        /// </summary>
        /// <param name="customerSurname"></param>
        /// <param name="customerName"></param>
        public PersonRecord GetFirstPerson([CanBeNull]string customerSurname, [CanBeNull]string customerName)
        {
            if (this.OfType<PersonRecord>().All(p => p.IsRoot))
            {
                AddPersonRecord(customerSurname, customerName);
            }
            return this.OfType<PersonRecord>().First(p => !p.IsRoot);
        }

        public void RecalculatePersonSums() 
        {
            foreach (var person in this.OfType<PersonRecord>().Where(p => !p.IsRoot))
            { 
                // The comparison here is by reference and not by Equals. Empty rows and compound
                // or combo records are left out of the sum.
                person.Sum = GetAllItemsAndModifiersWithProduct().Where(oi => oi.Person == person).Sum(i => i.Sum);
            }
        }

        [NotNull]
        public PersonRecord GetOrAddLastPerson([CanBeNull] string customerSurname, [CanBeNull] string customerName, [CanBeNull] PersonRecord exceptPerson = null)
        {
            // ReferenceEquals is used so that the excluded guest is skipped even when another
            // guest compares equal to it.
            return this.OfType<PersonRecord>().LastOrDefault(p => !p.IsRoot && !ReferenceEquals(p, exceptPerson)) ?? AddPersonRecord(customerSurname, customerName);
        }
    }
}
