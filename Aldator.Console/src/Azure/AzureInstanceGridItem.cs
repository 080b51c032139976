/*
 * Holds the displayed columns of one Azure instance row and raises PropertyChanged for each column
 * whose value actually changes, so a bound grid can update in place. The constructor and later
 * Refresh calls fill the same properties from an AzureVMInstance and an optional store record.
 * Every property setter stores through SetField.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Aldator.Azure;

namespace Aldator.Console.Azure
{
    /// <summary>One row of the Azure instance grid: a scale-set instance of a store.</summary>
    class AzureInstanceGridItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields, one per property below; each is written only through SetField.
        /// </summary>
        private string _instanceId, _location, _resourceGroup, _status, _storeName, _vmSize, _privateIP, _publicIP, _virtualNetwork, _securityGroup, _publicDNS;

        public event PropertyChangedEventHandler PropertyChanged;

        public AzureInstanceGridItem(AzureVMInstance instance, AldaTorStoreInfo store)
        {
            Refresh(instance, store);
        }

        /// <summary>
        /// Can be called again on an existing item with fresh data, and only the properties whose
        /// values differ raise PropertyChanged. instance must not be null, but store may be:
        /// StoreName and VirtualNetwork are then null, and Location and ResourceGroup lose their
        /// fallback.
        /// </summary>
        public void Refresh(AzureVMInstance instance, AldaTorStoreInfo store)
        {
            InstanceId = instance.UniqueInstanceID;
            // The instance's own value wins; the store's value is used only when the instance
            // reports null.
            Location = instance.Location ?? store?.Location;
            ResourceGroup = instance.ResourceGroup ?? store?.ResourceGroup;
            Status = instance.InstanceState;
            StoreName = store?.StoreName;
            VMSize = instance.VMSize;
            // IP addresses are shown as text, and a missing address stays null rather than
            // becoming an empty string.
            PrivateIP = instance.PrivateIP?.ToString();
            PublicIP = instance.PublicIP?.ToString();
            VirtualNetwork = store?.VirtualNetwork;
            PublicDNS = instance.DNSName;
        }

        public string InstanceId { get { return _instanceId; } set { SetField(ref _instanceId, value); } }
        public string Location { get { return _location; } set { SetField(ref _location, value); } }
        public string ResourceGroup { get { return _resourceGroup; } set { SetField(ref _resourceGroup, value); } }
        public string Status { get { return _status; } set { SetField(ref _status, value); } }
        public string StoreName { get { return _storeName; } set { SetField(ref _storeName, value); } }
        public string VMSize { get { return _vmSize; } set { SetField(ref _vmSize, value); } }
        public string PrivateIP { get { return _privateIP; } set { SetField(ref _privateIP, value); } }
        public string PublicIP { get { return _publicIP; } set { SetField(ref _publicIP, value); } }
        public string VirtualNetwork { get { return _virtualNetwork; } set { SetField(ref _virtualNetwork, value); } }
        public string SecurityGroup { get { return _securityGroup; } set { SetField(ref _securityGroup, value); } }
        public string PublicDNS { get { return _publicDNS; } set { SetField(ref _publicDNS, value); } }

        /// <summary>
        /// The compiler fills propertyName with the calling property's name, e.g. "Status" from the
        /// Status setter. Equal values, compared with the default comparer (ordinal for strings),
        /// return before any event, so setting Status from "Running" to "Running" raises nothing.
        /// </summary>
        private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
