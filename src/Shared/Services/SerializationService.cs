using System;
using Newtonsoft.Json;
using ZalneNex.Shared.Models;

namespace ZalneNex.Shared.Services
{
	class SerializationService : IServiceBase
	{
		public void Initialize()
		{

		}

		public class SerializationContainer
		{
			public string TypeName { get; set; }
			public string Data { get; set; }
		}

		public string SerializeObject(object o)
		{
			var container = new SerializationContainer();
			// The assembly-qualified type name is stored so DeserializeObject can restore the
			// runtime type; a null object yields a null TypeName.
			container.TypeName = o?.GetType().AssemblyQualifiedName;
			container.Data = JsonConvert.SerializeObject(o);

			return JsonConvert.SerializeObject(container);
		}

		public object DeserializeObject(string s)
		{
			var container = JsonConvert.DeserializeObject<SerializationContainer>(s);
			// Type.GetType returns null for an unresolvable name, and the data is then read
			// without a target type; a null TypeName (a serialized null) is read the same way.
			Type t = container.TypeName == null ? null : Type.GetType(container.TypeName);
			return JsonConvert.DeserializeObject(container.Data, t);
		}

	}
}
