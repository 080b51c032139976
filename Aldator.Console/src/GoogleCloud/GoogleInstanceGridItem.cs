/*
 * Holds the displayed columns of one Google Cloud instance row and raises PropertyChanged for each
 * column whose value changes, so a bound grid can update in place. The constructor and later
 * Refresh calls copy the DTO's fields into the properties, and each property stores through
 * SetField.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Aldator.GoogleCloud;

namespace Aldator.Console.GoogleCloud
{
    /// <summary>One row of the Google Cloud instance grid: an instance of a store.</summary>
    class GoogleInstanceGridItem : INotifyPropertyChanged
    {
        private string _instanceId, _name, _status, _storeName, _privateIp, _publicIp, _machineType, _zone, _vpcName, _sydavanVersion;

        public event PropertyChangedEventHandler PropertyChanged;

        public GoogleInstanceGridItem(GoogleInstanceDTO instance)
        {
            Refresh(instance);
        }

        /// <summary>
        /// May be called on an existing item with a fresh DTO; values that have not changed raise
        /// no event. instance must not be null.
        /// </summary>
        public void Refresh(GoogleInstanceDTO instance)
        {
            // The id is shown as text; a null Id gives a null cell instead of throwing.
            InstanceId = instance.Id?.ToString();
            Name = instance.Name;
            Status = instance.Status;
            StoreName = instance.StoreName;
            PrivateIp = instance.PrivateIp;
            PublicIp = instance.PublicIp;
            MachineType = instance.MachineType;
            Zone = instance.Zone;
            VpcName = instance.VpcName;
        }

        public string InstanceId { get { return _instanceId; } set { SetField(ref _instanceId, value); } }
        public string Name { get { return _name; } set { SetField(ref _name, value); } }
        public string Status { get { return _status; } set { SetField(ref _status, value); } }
        public string StoreName { get { return _storeName; } set { SetField(ref _storeName, value); } }
        public string PrivateIp { get { return _privateIp; } set { SetField(ref _privateIp, value); } }
        public string PublicIp { get { return _publicIp; } set { SetField(ref _publicIp, value); } }
        public string MachineType { get { return _machineType; } set { SetField(ref _machineType, value); } }
        public string Zone { get { return _zone; } set { SetField(ref _zone, value); } }
        public string VpcName { get { return _vpcName; } set { SetField(ref _vpcName, value); } }
        public string SydavanVersion { get { return _sydavanVersion; } set { SetField(ref _sydavanVersion, value); } }

        /// <summary>
        /// The compiler supplies the calling property's name as propertyName. Equal values,
        /// compared with the default comparer (ordinal for strings), return before any event, so
        /// setting Zone to its current value is silent.
        /// </summary>
        private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
