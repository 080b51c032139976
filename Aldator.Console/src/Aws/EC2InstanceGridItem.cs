/*
 * Wraps an EC2 Instance as a bindable grid row. The constructor and Refresh copy the instance's
 * tags, network, placement and state into properties. Each property setter goes through SetField,
 * which raises PropertyChanged only when the new value differs from the stored one. Calling
 * Refresh again with a newer Instance for the same row therefore notifies the grid only about the
 * cells that really changed.
 */
using Amazon;
using Amazon.EC2.Model;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Aldator.Console.Aws
{
    class EC2InstanceGridItem : INotifyPropertyChanged
    {
        private string _name;
        private string _instanceId;
        private string _privateIp;
        private Amazon.EC2.InstanceType _instanceType;
        private string _status;
        private string _az;
        private string _secGroup;
        private string _keyName;
        private string _pubDNS;
        private string _publicIP;
        private string _storeName;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares old and new values with the default equality comparer. If they are equal, it
        /// returns false and raises no event. CallerMemberName fills in the property name, so each
        /// setter calls it with no name. For example, if Status is already "running" and is set to
        /// "running" again, the call returns false and nothing is raised.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }
        public EC2InstanceGridItem(Instance instance)
        {
            Refresh(instance);
        }
        /// <summary>
        /// Every property is reassigned on each call, and SetField decides which assignments
        /// actually fire change events.
        /// </summary>
        public void Refresh(Instance instance)
        {           
            // A missing Name tag gives an empty string, while a missing store tag leaves StoreName
            // null.
            var name = string.Empty;
            string storeName = null;

            if(instance.Tags != null)
            {
                // If a key appears more than once, the last matching tag wins.
                foreach (var tag in instance.Tags)
                {
                    if (tag.Key == "Name")
                        name = tag.Value;

                    if (tag.Key == "__sydavan_store_name")
                        storeName = tag.Value;
                }
            }
            this.Name = name;
            this.StoreName = storeName;
            this.InstanceId = instance.InstanceId;
            this.PrivateIp = instance.PrivateIpAddress;
            this.InstanceType = instance.InstanceType;
            // Only the state's name is kept, not its numeric code.
            this.Status = instance.State.Name;
            this.AZ = instance.Placement.AvailabilityZone;
            // Group names are joined in list order; groups "web" and "db" give "web, db", and an
            // empty list gives an empty string.
            this.SecurityGroup = string.Join(", ", instance.SecurityGroups.Select((group) => { return group.GroupName; }).ToArray());
            this.KeyName = instance.KeyName;
            this.PublicDNS = instance.PublicDnsName;
            this.PublicIP = instance.PublicIpAddress;
        }
        public string Name
        {
            get { return _name; }
            set { this.SetField(ref _name, value); }
        }
        public string InstanceId
        {
            get { return _instanceId; }
            set { this.SetField(ref _instanceId, value); }
        }
        public string PrivateIp
        {
            get { return _privateIp; }
            set { this.SetField(ref _privateIp, value); }
        }
        public Amazon.EC2.InstanceType InstanceType
        {
            get { return _instanceType; }
            set { this.SetField(ref _instanceType, value); }
        }
        public string Status
        {
            get { return _status; }
            set { this.SetField(ref _status, value); }
        }
       
        public string AZ
        {
            get { return _az; }
            set { this.SetField(ref _az, value); }
        }

        public string SecurityGroup
        {
            get { return _secGroup; }
            set { this.SetField(ref _secGroup, value); }
        }
        public string KeyName
        {
            get { return _keyName; }
            set { this.SetField(ref _keyName, value); }
        }
        public string PublicDNS
        {
            get { return _pubDNS; }
            set { this.SetField(ref _pubDNS, value); }
        }
        public string PublicIP
        {
            get { return _publicIP; }
            set { this.SetField(ref _publicIP, value); }
        }

        public string StoreName
        {
            get { return _storeName; }
            set { this.SetField(ref _storeName, value); }
        }

    }
}
