// Stand-in (a small working replacement) for the Kii Cloud SDK: users. A user is registered with a name and a password
// and logs in only with that password; the user, its id and its custom fields are kept under "users" in kii.json in
// the GAME_DATA folder, so a later start logs in as the same user and finds its fields. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace KiiCorp.Cloud.Storage
{
	public delegate void KiiUserCallback(KiiUser user, Exception exception);

	// Only ever passed as null (KiiUser.Update).
	public class IdentityData
	{
		IdentityData() { }
	}

	public class UserFields
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public object this[string key] { set { values[key] = KiiStore.Normalize(value); } }
	}

	public class KiiUser
	{
		internal static KiiUser current;
		readonly string name;
		Dictionary<string, object> fields = new Dictionary<string, object>();

		KiiUser(string name) { this.name = name; }

		public static KiiUser CurrentUser
		{
			get
			{
				KiiStore.Load();
				return current;
			}
		}

		public string ID { get; private set; }
		public Uri Uri { get { return ID == null ? null : new Uri("kiicloud://users/" + ID); } }
		public bool Has(string key) { return fields.ContainsKey(key); }
		public object this[string key] { get { return KiiStore.Get(fields, key); } }

		public static Builder BuilderWithName(string username) { return new Builder(username); }

		public class Builder
		{
			readonly string username;
			internal Builder(string username) { this.username = username; }
			public KiiUser Build() { return new KiiUser(username); }
		}

		public void Register(string password, KiiUserCallback callback)
		{
			Exception error;
			KiiUser user = KiiStore.Try(() =>
			{
				KiiData data = KiiStore.Load();
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password)) throw new ArgumentException("Kii: a user needs a name and a password");
				if (data.Users.ContainsKey(name)) throw new InvalidOperationException("Kii: the user name " + name + " is already registered");
				ID = Guid.NewGuid().ToString();
				data.Users[name] = new KiiUserRecord { Id = ID, Password = password, Fields = KiiStore.ToRecord(fields) };
				KiiStore.Write();
				current = this;
				return this;
			}, out error);
			if (callback != null) callback(user, error);
		}

		public static void LogIn(string username, string password, KiiUserCallback callback)
		{
			Exception error;
			KiiUser user = KiiStore.Try(() =>
			{
				KiiUserRecord record;
				if (username == null || !KiiStore.Load().Users.TryGetValue(username, out record) || record.Password != password)
					throw new UnauthorizedAccessException("Kii: wrong user name or password");
				current = new KiiUser(username) { ID = record.Id, fields = KiiStore.FromRecord(record.Fields) };
				return current;
			}, out error);
			if (callback != null) callback(user, error);
		}

		// Adds or replaces custom fields of this user, in the store and on this object.
		public void Update(IdentityData identityData, UserFields userFields, KiiUserCallback callback)
		{
			Exception error;
			KiiUser user = KiiStore.Try(() =>
			{
				KiiUserRecord record;
				if (ID == null || !KiiStore.Load().Users.TryGetValue(name, out record) || record.Id != ID)
					throw new InvalidOperationException("Kii: the user is not registered");
				if (userFields != null) foreach (KeyValuePair<string, JsonElement> p in KiiStore.ToRecord(userFields.values)) record.Fields[p.Key] = p.Value;
				KiiStore.Write();
				fields = KiiStore.FromRecord(record.Fields);
				return this;
			}, out error);
			if (callback != null) callback(user, error);
		}
	}
}
