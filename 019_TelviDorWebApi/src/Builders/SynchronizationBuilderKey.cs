/*
 * Acts as a dictionary or set key that identifies a synchronization builder by its model type.
 * Method and SynchronizationModelType are carried along but play no part in equality or hashing.
 */
using System;

namespace TelviDor.WebApi.Builders
{
	public class SynchronizationBuilderKey
	{
	    public SynchronizationBuilderKey(Type modelType, string method = "POST", SynchronizationModelType synchronizationModelType = SynchronizationModelType.Object)
		{
			this.ModelType = modelType;
			this.Method = method;
			this.SynchronizationModelType = synchronizationModelType;
		}

		public Type ModelType { get; set; }

		public string Method { get; set; }

		public SynchronizationModelType SynchronizationModelType { get; set; }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			var key = obj as SynchronizationBuilderKey;
			// Only ModelType is compared, so two keys with different methods are still equal.
			return key != null && key.ModelType == ModelType;
		}

		public override int GetHashCode()
		{
			// Hashing only ModelType matches Equals. A null ModelType throws here.
			return this.ModelType.GetHashCode();
		}
	}
}
