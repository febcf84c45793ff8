/*
 * Edits one database-write action whose settings arrive as a JSON object with id, val, ttl and
 * prio, and turns the user's choices back into compact JSON. The constructor loads the parameter
 * addresses allowed for the action type and maps the stored id and val addresses to positions in
 * that list. It also maps the stored priority to a position in a list read from the product's
 * value map, and fills the captions from the action type's property resources. The view binds to
 * the index and value properties, and GenerateResult turns those positions back into addresses and
 * priority values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using BeldaVan.Models;
using Customizer.Interfaces;
using Customizer.Models;
using Generated;
using ReactiveUI.Fody.Helpers;

namespace Customizer.ViewModels.Control.ActionItem
{
    public sealed class DatabaseWriteRefViewModel : ViewModelBase, IActionItemViewModel
    {
        private ActionEditItemViewModel _parent;
        private int _actionTypeKey;
        /// <summary>
        /// Raw priority numbers, kept parallel to PriorityCollection: entry i here is the value
        /// written out when PriorityIndex is i.
        /// </summary>
        private int[] _priorityValues = Array.Empty<int>();
        [Reactive]
        public ObservableCollection<EventTemplateStringModel> PriorityCollection { get; private set; }

        [Reactive]
        public int PriorityIndex { get; set; }


        /// <summary>
        /// Search entries, one per allowed address, whose numeric id is the address's position in
        /// DatabaseIdCollection.
        /// </summary>
        public List<AddressDataSearchModel> SearchItems { get; private set; } = new();

        [Reactive]
        public ObservableCollection<AddressData> DatabaseIdCollection { get; private set; }
        
        [Reactive]
        public int DatabaseIndex { get; set; }

        [Reactive]
        public int CompareDatabaseIndex { get; set; }

        [Reactive]
        public decimal? TtlValue { get; set; }

        [Reactive]
        public string VariableTitle { get; private set; }
        
        [Reactive]
        public string VariableComment { get; private set; }

        [Reactive]
        public string CompareTitle { get; private set; }

        [Reactive]
        public string CompareComment { get; private set; }

        [Reactive]
        public string TtlTitle { get; private set; }

        [Reactive]
        public string TtlComment { get; private set; }

        [Reactive]
        public string PriorityTitle { get; private set; }

        [Reactive]
        public string PriorityComment { get; private set; }

        // ReSharper disable once InconsistentNaming
        public IProductHost Host { get; }

        public DatabaseWriteRefViewModel(IProductHost host, ActionEditItemViewModel parent, ActionEditType actionType, JsonElement data, int actionTypeKey)
            : base(nameof(DatabaseWriteRefViewModel))
        {
            Host = host;
            _parent = parent;
            _actionTypeKey = actionTypeKey;

            var allowedTypes = actionType.Args.AllowedAddressTypes;
                // Only parameter addresses are kept, and the same array backs both the search
                // entries and DatabaseIdCollection, so their positions line up.
                var allowedData = AddressLookupUtility
                    .GetAllowedData(Host.Product, Host.Product.CurrentVersion, Host.Language, allowedTypes)
                    .Where(x=>x.Type==AddressDataType.Parameter)
                    .ToArray();

                var tmpSearchItems = new List<AddressDataSearchModel>();
                tmpSearchItems.AddRange(UpdateSearchModels(allowedData));
                SearchItems = tmpSearchItems;

                DatabaseIdCollection = new ObservableCollection<AddressData>(allowedData);
                // JsonElement.GetProperty throws KeyNotFoundException when the key is absent, and
                // GetUInt32 throws if the value is not a whole number in the unsigned 32-bit
                // range.
                var targetId = data.GetProperty("id").GetUInt32();
                var targetAddress = DatabaseIdCollection.FirstOrDefault(x =>
                    x.Address == targetId);
                if (targetAddress != null)
                {
                    DatabaseIndex = DatabaseIdCollection.IndexOf(targetAddress);
                }
                else
                {
                    // An address that is not among the allowed ones falls back to the first entry,
                    // so saving rewrites it to that entry's address.
                    DatabaseIndex = 0;
                }

                // The comparison value is itself an address and is resolved against the same list
                // as id.
                var compareId = data.GetProperty("val").GetUInt32();
                var compareAddress = DatabaseIdCollection.FirstOrDefault(x =>
                    x.Address == compareId);
                if (compareAddress != null)
                {
                    CompareDatabaseIndex = DatabaseIdCollection.IndexOf(compareAddress);
                }
                else
                {
                    CompareDatabaseIndex = 0;
                }

                var otherItems = new List<EventTemplateStringModel>();
                var priorityValues = new List<int>();
                // Each map entry pairs a resource key, shown as the localized caption, with its
                // stored value, and captions and values are collected in the same order.
                foreach (var prio in Host.Product.Versions[Host.Product.CurrentVersion].ValueMap()[actionType.Args.PriorityMap])
                {
                    otherItems.Add(new EventTemplateStringModel(Host.GetResource(prio.Key)));
                    priorityValues.Add(Convert.ToInt32(prio.Value));
                }

                PriorityCollection = new ObservableCollection<EventTemplateStringModel>(otherItems);
                _priorityValues = priorityValues.ToArray();
                var prioValue = data.GetProperty("prio").GetInt32();
                
                // Example: with values [10, 20, 30], a stored prio of 20 selects index 1, while 5
                // is not found and selects index 0, so saving writes 10.
                var indexOfPriority = 0;
                var valueIndex = Array.IndexOf<int>(_priorityValues, prioValue);
                if (valueIndex >= 0)
                    indexOfPriority = valueIndex;

                PriorityIndex = indexOfPriority;
                
                // GetUInt16 limits the stored ttl to 0..65535, and the nullable decimal lets the
                // editor hold an empty value.
                var ttlValue = data.GetProperty("ttl").GetUInt16();
                TtlValue = ttlValue;
            
                string? nameKey = null;
                string? commentKey = null;
                // When PropResources is null, both keys stay null and the caption and help text
                // become empty strings.
                nameKey = actionType.PropResources?["id"].NameKey;
                commentKey = actionType.PropResources?["id"].CommentKey;
                VariableTitle = nameKey == null ? string.Empty : Host.GetResource(nameKey);
                VariableComment = commentKey == null ? string.Empty : Host.GetResource(commentKey);
                
                nameKey = actionType.PropResources?["val"].NameKey;
                commentKey = actionType.PropResources?["val"].CommentKey;
                CompareTitle = nameKey == null ? string.Empty : Host.GetResource(nameKey);
                CompareComment = commentKey == null ? string.Empty : Host.GetResource(commentKey);
                
                nameKey = actionType.PropResources?["ttl"].NameKey;
                commentKey = actionType.PropResources?["ttl"].CommentKey;
                TtlTitle = nameKey == null ? string.Empty : Host.GetResource(nameKey);
                TtlComment = commentKey == null ? string.Empty : Host.GetResource(commentKey);
                
                nameKey = actionType.PropResources?["prio"].NameKey;
                commentKey = actionType.PropResources?["prio"].CommentKey;
                PriorityTitle = nameKey == null ? string.Empty : Host.GetResource(nameKey);
                PriorityComment = commentKey == null ? string.Empty : Host.GetResource(commentKey);
            
        }
        
        /// <summary>
        /// Builds one search entry per address and uses the running list count as the id, so the id
        /// equals the address's position. Event addresses carry their event title and address, and
        /// parameter addresses carry their group and an empty fourth field.
        /// </summary>
        private IEnumerable<AddressDataSearchModel> UpdateSearchModels(AddressData[] availableAddresses)
        {
            var tmpSearchItems = new List<AddressDataSearchModel>();
            foreach (var item in availableAddresses)
            {
                if (item.Type == AddressDataType.Event)
                {
                    var evAddr = (EventAddressData) item;
                    tmpSearchItems.Add(new AddressDataSearchModel(tmpSearchItems.Count, 
                        evAddr.Title, evAddr.Address.ToString(), evAddr.EventTitle, evAddr.EventAddress.ToString()
                        ));
                }
                else
                {
                    var paAddr = (ParameterAddressData) item;
                    tmpSearchItems.Add(new AddressDataSearchModel(tmpSearchItems.Count,
                        paAddr.Title, paAddr.Address.ToString(), paAddr.Group, "" 
                    ));
                }
            }

            return tmpSearchItems;
        }
        
        public string GenerateResult()
        {
            // Writes the action key, the addresses at the selected indices, the ttl, and the
            // priority value mapped back through _priorityValues. A null TtlValue is written as
            // null, and an index outside its list makes the indexer throw.
            return JsonSerializer.Serialize(new
            {
                type = _actionTypeKey,
                id = DatabaseIdCollection[DatabaseIndex].Address,
                val = DatabaseIdCollection[CompareDatabaseIndex].Address,
                ttl = TtlValue,
                prio = _priorityValues[PriorityIndex]
            }, new JsonSerializerOptions(JsonSerializerOptions.Default)
            {
                WriteIndented = false
            });
        }
    }
}
