// Stand-in for Silverlight's IsolatedStorageSettings (Windows Phone 8): the app's key/value settings.
// They live in the file "__ApplicationSettings" of the user's isolated store, are read at first use
// and written by Save(), so a restart finds what was saved. Each value keeps its .NET type: strings,
// bools and null are written as JSON; anything else as [type tag, content], where the content of a
// Dictionary<string, T> or List<T> holds its items the same way.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.IO.IsolatedStorage
{
	public sealed class IsolatedStorageSettings
	{
		const string FileName = "__ApplicationSettings";

		static IsolatedStorageSettings applicationSettings_;
		readonly Dictionary<string, object> values_ = new Dictionary<string, object>();

		public static IsolatedStorageSettings ApplicationSettings
		{
			get { return applicationSettings_ ?? (applicationSettings_ = new IsolatedStorageSettings()); }
		}

		IsolatedStorageSettings()
		{
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (!store.FileExists(FileName))
					return;
				using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
					foreach (var pair in JsonNode.Parse(stream).AsObject())
						values_[pair.Key] = Read(pair.Value);
			}
		}

		/// <summary>Reading a missing key throws KeyNotFoundException.</summary>
		public object this[string key]
		{
			get { return values_[key]; }
			set { values_[key] = value; }
		}

		public bool Contains(string key)
		{
			return values_.ContainsKey(key);
		}

		public bool Remove(string key)
		{
			return values_.Remove(key);
		}

		public void Save()
		{
			var root = new JsonObject();
			foreach (var pair in values_)
				root[pair.Key] = Write(pair.Value);
			using (var store = IsolatedStorageFile.GetUserStoreForApplication())
			using (var stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
			using (var writer = new Utf8JsonWriter(stream))
				root.WriteTo(writer);
		}

		static JsonNode Write(object value)
		{
			if (value == null)
				return null;
			if (value is string)
				return JsonValue.Create((string)value);
			if (value is bool)
				return JsonValue.Create((bool)value);
			JsonNode content;
			if (value is IDictionary)
			{
				var items = new JsonObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
					items[(string)entry.Key] = Write(entry.Value);
				content = items;
			}
			else if (value is IList)
			{
				var items = new JsonArray();
				foreach (var item in (IList)value)
					items.Add(Write(item));
				content = items;
			}
			else if (value is DateTime)
				content = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			else if (value is IConvertible || value is Guid)
				content = Convert.ToString(value, CultureInfo.InvariantCulture); // numbers, enums, Guid
			else
				throw new NotSupportedException("A setting of type " + value.GetType() + " cannot be saved");
			return new JsonArray(Tag(value.GetType()), content);
		}

		static object Read(JsonNode node)
		{
			if (node == null)
				return null;
			if (node is JsonValue)
			{
				bool flag;
				return node.AsValue().TryGetValue(out flag) ? flag : (object)node.GetValue<string>();
			}
			var type = TypeOf((string)node[0]);
			var content = node[1];
			if (content is JsonObject)
			{
				var items = (IDictionary)Activator.CreateInstance(type);
				foreach (var pair in content.AsObject())
					items.Add(pair.Key, Read(pair.Value));
				return items;
			}
			if (content is JsonArray)
			{
				var items = (IList)Activator.CreateInstance(type);
				foreach (var item in content.AsArray())
					items.Add(Read(item));
				return items;
			}
			var text = (string)content;
			if (type == typeof(DateTime))
				return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (type == typeof(Guid))
				return Guid.Parse(text);
			if (type.IsEnum)
				return Enum.Parse(type, text);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>"{" or "[" and the item's tag for Dictionary&lt;string, T&gt; or List&lt;T&gt;, else the type's name.</summary>
		static string Tag(Type type)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return "{" + Tag(type.GetGenericArguments()[1]);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return "[" + Tag(type.GetGenericArguments()[0]);
			return type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName;
		}

		static Type TypeOf(string tag)
		{
			if (tag[0] == '{')
				return typeof(Dictionary<,>).MakeGenericType(typeof(string), TypeOf(tag.Substring(1)));
			if (tag[0] == '[')
				return typeof(List<>).MakeGenericType(TypeOf(tag.Substring(1)));
			return Type.GetType(tag, true);
		}
	}
}
