// Stand-in for DevExpress option and appearance objects (not served): a property bag that keeps
// whatever option a form sets, so the program's Designer code runs on plain Windows Forms controls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;

namespace DevExpress.Utils
{
    /// <summary>Options object: keeps the values set on it; an option never set reads as a nested bag.</summary>
    public class OptionsBag : DynamicObject, ISupportInitialize
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (!_values.TryGetValue(binder.Name, out result))
                _values[binder.Name] = result = new OptionsBag();
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            _values[binder.Name] = value;
            return true;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = null;
            return true;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
