// Stand-in (a small working replacement) for the Kii Cloud SDK: buckets and objects. Objects are kept under
// "buckets" in kii.json in the GAME_DATA folder, by bucket name and object id, with their fields and an uploaded body
// (base64); an object's Uri is kiicloud://buckets/<bucket>/objects/<id>. Callbacks run at once, with
// (result, null) or (null, exception).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using JsonOrg;

namespace KiiCorp.Cloud.Storage
{
	public delegate void KiiObjectCallback(KiiObject obj, Exception exception);
	public delegate void KiiObjectBodyProgressPercentageCallback(KiiObject obj, float progress);

	public static class Kii
	{
		public static KiiBucket Bucket(string bucketName) { return new KiiBucket(bucketName); }
	}

	public class KiiBucket
	{
		readonly string name;

		internal KiiBucket(string name) { this.name = name; }

		public KiiObject NewKiiObject() { return new KiiObject(name, null, new Dictionary<string, object>()); }

		// The objects that match, in the query's order (else as saved), at most Limit of them.
		public void Query(KiiQuery query, KiiQueryCallback<KiiObject> callback)
		{
			Exception error;
			KiiQueryResult<KiiObject> result = KiiStore.Try(() => new KiiQueryResult<KiiObject>(query.Apply(All())), out error);
			if (callback != null) callback(result, error);
		}

		public void Count(KiiQuery query, CountCallback callback)
		{
			Exception error;
			int count = KiiStore.Try(() => query.Filter(All()).Count(), out error);
			if (callback != null) callback(this, query, count, error);
		}

		List<KiiObject> All()
		{
			Dictionary<string, KiiObjectRecord> objects;
			List<KiiObject> all = new List<KiiObject>();
			if (KiiStore.Load().Buckets.TryGetValue(name, out objects))
				foreach (KeyValuePair<string, KiiObjectRecord> p in objects) all.Add(new KiiObject(name, p.Key, KiiStore.FromRecord(p.Value.Fields)));
			return all;
		}
	}

	public class KiiObject
	{
		readonly string bucket;
		string id;
		internal Dictionary<string, object> fields;

		internal KiiObject(string bucket, string id, Dictionary<string, object> fields)
		{
			this.bucket = bucket;
			this.id = id;
			this.fields = fields;
		}

		// The object at a Uri that KiiObject.Uri gave; Refresh loads its fields.
		public static KiiObject CreateByUri(Uri uri)
		{
			string[] parts = uri != null && uri.IsAbsoluteUri && uri.Scheme == "kiicloud" && uri.Host == "buckets" ? uri.AbsolutePath.Trim('/').Split('/') : null;
			if (parts == null || parts.Length != 3 || parts[1] != "objects" || parts[0] == "" || parts[2] == "") throw new ArgumentException("Kii: not the Uri of an object: " + uri);
			return new KiiObject(System.Uri.UnescapeDataString(parts[0]), System.Uri.UnescapeDataString(parts[2]), new Dictionary<string, object>());
		}

		// Null until the object is saved.
		public Uri Uri { get { return id == null ? null : new Uri("kiicloud://buckets/" + System.Uri.EscapeDataString(bucket) + "/objects/" + id); } }

		public object this[string key]
		{
			get { return KiiStore.Get(fields, key); }
			set { fields[key] = KiiStore.Normalize(value); }
		}

		public bool Has(string key) { return fields.ContainsKey(key); }
		public string GetString(string key) { return Convert.ToString(this[key], CultureInfo.InvariantCulture); }
		public JsonObject GetJsonObject(string key) { return (JsonObject)this[key]; }
		public IEnumerable<string> Keys() { return new List<string>(fields.Keys); }

		// Stores this object's fields (a new object gets an id); stored fields it lacks are kept.
		public void Save(KiiObjectCallback callback)
		{
			Exception error;
			KiiObject saved = KiiStore.Try(() =>
			{
				Dictionary<string, JsonElement> values = KiiStore.ToRecord(fields);
				KiiObjectRecord record = Record(true);
				foreach (KeyValuePair<string, JsonElement> p in values) record.Fields[p.Key] = p.Value;
				KiiStore.Write();
				fields = KiiStore.FromRecord(record.Fields);
				return this;
			}, out error);
			if (callback != null) callback(saved, error);
		}

		public void Refresh(KiiObjectCallback callback)
		{
			Exception error;
			KiiObject refreshed = KiiStore.Try(() =>
			{
				KiiObjectRecord record = Record(false);
				if (record == null) throw new KeyNotFoundException("Kii: no object at " + Uri);
				fields = KiiStore.FromRecord(record.Fields);
				return this;
			}, out error);
			if (callback != null) callback(refreshed, error);
		}

		// Keeps the stream's content as the body of this saved object; progress is in percent.
		public void UploadBody(string contentType, Stream stream, KiiObjectCallback callback, KiiObjectBodyProgressPercentageCallback progressCallback)
		{
			Exception error;
			KiiObject uploaded = KiiStore.Try(() =>
			{
				KiiObjectRecord record = Record(false);
				if (record == null) throw new InvalidOperationException("Kii: save the object before uploading its body");
				MemoryStream body = new MemoryStream();
				stream.CopyTo(body);
				record.BodyType = contentType;
				record.Body = Convert.ToBase64String(body.ToArray());
				KiiStore.Write();
				if (progressCallback != null) progressCallback(this, 100f);
				return this;
			}, out error);
			if (callback != null) callback(uploaded, error);
		}

		KiiObjectRecord Record(bool create)
		{
			KiiData data = KiiStore.Load();
			Dictionary<string, KiiObjectRecord> objects;
			KiiObjectRecord record;
			if (!data.Buckets.TryGetValue(bucket, out objects))
			{
				if (!create) return null;
				objects = data.Buckets[bucket] = new Dictionary<string, KiiObjectRecord>();
			}
			if (id != null && objects.TryGetValue(id, out record)) return record;
			if (!create) return null;
			if (id == null) id = Guid.NewGuid().ToString();
			return objects[id] = new KiiObjectRecord();
		}
	}
}
