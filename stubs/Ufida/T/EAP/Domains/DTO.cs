// Stand-in for the platform's DTO base class (Ufida.T.EAP.Domains.DTO): id fields, state, change tracking, dynamic fields, Clone.
using System;
using System.Collections;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class DTO : ICloneable
    {
        private ArrayList changedProperty = new ArrayList();
        private ArrayList dynamicPropertyKeys = new ArrayList();
        private ArrayList dynamicPropertyValues = new ArrayList();

        public DTO()
        {
            RecordChange = true;
            Status = DTOStatus.New;
        }

        public object ID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Ts { get; set; }
        /// <summary>The DTO's class name (namespace and name).</summary>
        public string DtoClassName { get { return GetType().FullName; } }
        public DateTime? Updated { get; set; }
        public string UpdatedBy { get; set; }
        public DTOStatus Status { get; set; }

        /// <summary>While true, a change is recorded in ChangedProperty and an unchanged DTO becomes Modified.</summary>
        public bool RecordChange { get; set; }

        /// <summary>Names of the fields changed, each once, in the order first changed.</summary>
        public ArrayList ChangedProperty { get { return changedProperty; } }

        public ArrayList DynamicPropertyKeys { get { return dynamicPropertyKeys; } }
        public ArrayList DynamicPropertyValues { get { return dynamicPropertyValues; } }

        /// <summary>Records the field as changed when the value differs from the old one.</summary>
        protected void ToChanged(string field, object oldValue, object newValue)
        {
            if (!Equals(oldValue, newValue))
                ToChanged(field);
        }

        protected void ToChanged(string field)
        {
            if (!RecordChange)
                return;
            if (!changedProperty.Contains(field))
                changedProperty.Add(field);
            if (Status == DTOStatus.Unchanged)
                Status = DTOStatus.Modified;
        }

        public object GetDynamicFieldValue(string key)
        {
            int i = IndexOfDynamicKey(key);
            return i < 0 ? null : dynamicPropertyValues[i];
        }

        /// <summary>Sets a value beside the DTO's own fields; it is not a field change (not in ChangedProperty).</summary>
        public void SetDynamicFieldValue(string key, object value)
        {
            int i = IndexOfDynamicKey(key);
            if (i < 0)
            {
                dynamicPropertyKeys.Add(key);
                dynamicPropertyValues.Add(value);
            }
            else
            {
                dynamicPropertyValues[i] = value;
            }
        }

        private int IndexOfDynamicKey(string key)
        {
            for (int i = 0; i < dynamicPropertyKeys.Count; i++)
            {
                if (string.Equals(dynamicPropertyKeys[i] as string, key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>The value of the field by name (any case): the DTO's own property, else the dynamic field (null if none).</summary>
        public object GetFieldValue(string field)
        {
            System.Reflection.PropertyInfo property = GetType().GetProperty(field, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
            return property != null && property.GetIndexParameters().Length == 0 ? property.GetValue(this, null) : GetDynamicFieldValue(field);
        }

        /// <summary>Sets the field by name (any case): the DTO's own property where it has one (the value converted to its type),
        /// else a dynamic field.</summary>
        public void SetFieldValue(string field, object value)
        {
            System.Reflection.PropertyInfo property = GetType().GetProperty(field, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
            if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
                property.SetValue(this, value is IConvertible && !property.PropertyType.IsInstanceOfType(value)
                    ? Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) : value, null);
            else
                SetDynamicFieldValue(field, value);
        }

        /// <summary>A copy of the base fields and lists; the DTOs override it to copy their own fields too.</summary>
        public virtual object Clone()
        {
            DTO result = (DTO)MemberwiseClone();
            result.changedProperty = new ArrayList(changedProperty);
            result.dynamicPropertyKeys = new ArrayList(dynamicPropertyKeys);
            result.dynamicPropertyValues = new ArrayList(dynamicPropertyValues);
            return result;
        }
    }
}
