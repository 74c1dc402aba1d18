using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Models.Enums;
using Models.Data;
using Newtonsoft.Json.Linq;
using Models.Collections;
using Models.Interfaces;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
namespace Models.Entities.Patches
{
	//a patch applier/processor
	//currently supports UPDATE, ADD, REMOVE operations
	public class Patcher:IPatcher
	{
		//constants for match object and match value
		//when a patch path contains a unique object identifier
		//i.e. "/schedule/<objectId>"
		//we need to do either a matchObject or matchValue filter
		//in order to determine which object to remove/update
		private const string MATCH_VALUE = "matchValue";
		private const string MATCH_OBJECT = "matchObject";
		private const string MEMBERS = "Members";
		//this function applies the list of patch operations (patches) onto a model entity (entity)
		public void applyPatches(Model entity, List<Patch> patches){
			//since the patching operation often results in the task closure access to views that are only accessible from the UI thread
			//it necessary to invoke the patch application from the UI thread
			Application.Current.Dispatcher.Invoke(()=>
			{
				// Iterates over a copy, so patches added to or removed from the caller's list
				// during application do not break the loop.
				List<Patch> patchCopy = new List<Patch>(patches);
				//for each of the patch objects in the passed in patch list process the patch based on its operation
				foreach (Patch patch in patchCopy)
				{
					switch (patch.Op)
					{
					case PatchType.UPDATE:
						// The "as" cast yields null if Op disagrees with the runtime patch type,
						// and the handler then receives null.
						processUpdate(entity, patch as UpdatePatch);
						break;
					case PatchType.ADD:
						processAdd(entity, patch as AddPatch);
						break;
					case PatchType.REMOVE:
						processRemove(entity, patch as RemovePatch);
						break;
					default:
						// An unknown operation throws inside Invoke, so the exception reaches the
						// caller and the patches after it are not applied.
						throw new InvalidOperationException(string.Format("Invalid patch operation={0}", patch.Op));
					}
				}
			});
		}
		//processes JSON update operation
		private void processUpdate(Model entity, UpdatePatch patch){
			string attributeName = getAttributeName(patch);
			// {"op":"update","path":"/metrics/projectViewsAllTime","value":2805}
			//{"op":"update","path":"/metrics/projectViewsAllTime","matchValue":{"matchKey":"usageType","matchString":"IOS"},"value":2805}
			//{"op":"update","path":"/schedule/<scheduleId>","matchObject":{"matchKey":"projectId","matchString":"projectId"},"value":{...}}
			bool matchValue = false;
			if (patch.P0 != null)
			{
				Type matchType = patch.P0.GetType();
				// Reflection on the runtime type of P0 finds "matchObject" only on typed objects;
				// a JObject exposes no such CLR property, so this stays false for raw JSON.
				matchValue = matchType.GetProperties().Where(p=>p.Name.Equals(MATCH_OBJECT)).Any();
			}
			bool isArrayMatch = false;
			if (patch.P0 != null)
			{
				//determine if the match data carries a match key
				Type propertyType = patch.P0.GetType();
				if(propertyType == typeof(JObject)){
					JObject jsonObject = (JObject)patch.P0;
					// Only the first property is checked: a JObject whose first key is "matchKey"
					// is a keyed match, and the same key in a later position is not detected.
					if(jsonObject.First.Path == "matchKey"){
						isArrayMatch = true;
					}
				}else{
					// Any reflected property named "matchKey" counts here, so an anonymous or
					// typed match object routes to the keyed-entry branch without being a JObject.
					isArrayMatch = propertyType.GetProperties().Where(p=>p.Name.Equals("matchKey")).Any();
				}
			}
			if(matchValue){
				//modify single object
				bool updated = false;
				IList collection = entity[attributeName] as IList;
				//the entire object path that will be updated i.e. projects we will be modify a/an project
				string[] path = patch.Path.Split('/');
				//get the last element of the object path (i.e. an project attribute)
				string updatedObjAttribute = path[path.Length - 1];
				// The filter is built once and reused for every element, but it rebuilds its match
				// dictionary from P0.matchObject on each call.
				dynamic matchObject = createMatchObjectFilterFunction(patch.P0.matchObject);
				for(int i = 0; i < collection.Count; i++){
					// Elements that are not ReflectedModel become null here and reach the filter
					// as a null model.
					ReflectedModel curr = collection[i] as ReflectedModel;
					//first check to see if the object matches
					if (matchObject(curr))
					{
						//replace object matching with new object
						curr[updatedObjAttribute] = patch.Value;
						updated = true;
					}
				}
				//resubmit the model with the update
				if (updated)
				{
					// Reassigning the same list back to the entity runs the indexer setter, so the
					// change is seen even though the list was edited in place; it is skipped when
					// nothing matched.
					entity[attributeName] = collection;
				}
			}else if(isArrayMatch){
				//try and match on schedule item...
				if(attributeName == "schedule"){
					//this is definitley a schedule matching by scheduleId i.e. /schedule/8308cef1-89a2-11e3-99bb-180373de905a {scheduleName:"whatever", projectId:"8308cef1-89a2-11e3-99bb-180373de905a"}
					Dictionary<string,ScheduleObject> scheduleCollection = entity[attributeName] as Dictionary<string,ScheduleObject>;
					string[] path = patch.Path.Split('/');
					string updatedObjAttribute = path[path.Length - 1];
					object value = patch.Value;
					string searchKey = string.Empty;
					// matchKey may arrive as a JValue from JSON or as a plain string from a typed
					// object; both end up as searchKey, and any other type leaves it null.
					JValue matchKeyValue = patch.P0.matchKey as JValue;
					if(matchKeyValue == null){
						searchKey = patch.P0.matchKey as string;
					}else{
						searchKey = matchKeyValue.Value as string;
					}
					//{"op":"add","path":"/schedule/8308cef1-89a2-11e3-99bb-180373de905a/projectId","matchObject":{"matchKey":8308cef1-89a2-11e3-99bb-180373de905a},"value":8308cef1-89a2-11e3-99bb-180373de905a}
					//{"op":"add","path":"/schedule/8308cef1-89a2-11e3-99bb-180373de905a/scheduleName","matchObject":{"matchKey":8308cef1-89a2-11e3-99bb-180373de905a},"value":"Breakfast"}
					if(!scheduleCollection.ContainsKey(searchKey)){
						//added since it didn't exist
						ScheduleObject newSchedule = new ScheduleObject();
						newSchedule[updatedObjAttribute]=value;
						scheduleCollection.Add(searchKey,newSchedule);
					}else{
						//modify existing inner object
						ReflectedModel matchedSchedule = scheduleCollection[searchKey];
						matchedSchedule[updatedObjAttribute]=value;
					}
					// Reassigned even when only an inner object changed, so the entity's indexer
					// setter still runs.
					entity[attributeName] = scheduleCollection;
				}
			}else{
				//different logic to handle updates to these three types
				object patchVal = patch.Value;
				if(attributeName.Equals("permissions",StringComparison.InvariantCultureIgnoreCase)){
					//since permissions and features don't change too often the API returns objects rather than deltas
					if(patchVal is JObject){
						Collections.Permissions newPermissions = (patchVal as JObject).ToObject(typeof(Collections.Permissions)) as Collections.Permissions;
						if(entity is Project){
							((Project)entity).Permissions = newPermissions;
						}
					}
				}else if(attributeName.Equals("features",StringComparison.InvariantCultureIgnoreCase)){
					if(patchVal is JObject){
						Features newFeatures = (patchVal as JObject).ToObject(typeof(Features)) as Features;
						if(entity is AuthenticatedUser){
							((AuthenticatedUser)entity).Features = newFeatures;
						}
					}
				}else{
					//in cases where the update is not modifying an existing array element or the Permissions, Features objects...
					//pass original value through			
					entity[attributeName]=patchVal;
				}
			}
			//handle notifications here this allows us to execute other patch updates as subsiquent patch ops
			if(entity.getType()==EntityType.NOTIFICATION.ToString()){
				handleNotificationDismissUpdate(entity.Id,attributeName,patch.Value);
			}
		}
		private IEnumerable<DictionaryEntry> castDictionary(IDictionary dictionary)
		{
			foreach (DictionaryEntry entry in dictionary)
			{
				yield return entry;
			}
		}
		private void handleNotificationDismissUpdate(string entityId, string attributeName, dynamic value)
		{
			//this function sends notifications for pages to refresh their content as the result of alerts
			if(attributeName.Equals("dismissed")){
				// Only a true boolean sends the dismiss message; false, null or a JValue wrapping
				// true sends nothing.
				if(value is bool){
					if ((bool)value)
					{
						//for notification dismisss updates
						Messenger.Default.Send<int> (-1, "notificationChange");
						return;
					}
				}
			}else if(attributeName.Equals("data")){
				//notifies listeners of the updated data
				Messenger.Default.Send<string>(entityId,"nativeUpdate");
			}
		}
		//used for replacing/deleting items
		//i.e. {"matchKey":"isPrimary","matchString":"false"}
		public Func<ReflectedModel, bool> createMatchObjectFilterFunction(dynamic matchObject)
		{
			return (model) =>
			{
				Dictionary<string, object> matchObj = new Dictionary<string ,object>();
				if (matchObject is JObject)
				{
					//this handles matching on multiple attributes... i.e. {"matchObject":{"matchKey":"label","matchString":"0005126627"},"value":"0000000000"}
					JObject matchJObject = matchObject;
					matchObj = matchJObject.ToObject<Dictionary<string ,object>>();
				}
				else
				{
					matchObj = ToPropertyDictionary(matchObject);
				}
				bool isMatch = true;
				foreach (string matchAttribute in matchObj.Keys)
				{
					// if the value to match on is not set only match models where it is not set either
					if (matchObj[matchAttribute] == null)
					{
						if (model[matchAttribute] != null)
							return false;
					}
					else
					{
						object modelValue = model[matchAttribute];
						object matchValue = matchObj[matchAttribute];
						if (modelValue is string && matchValue is string)
						{
							// Strings are compared by value with ordinal equality; every other
							// pair falls back to object.Equals, so a long 5 and an int 5 do not
							// match.
							if ((string)modelValue == (string)matchValue)
								continue;
							return false;
						}
						//equality comparison
						else if (!Equals(modelValue, matchValue))
						{
							return false;
						}
					}
				}
				// With an empty match dictionary every model matches.
				return isMatch;
			};
		}
		public static Dictionary<string,object> ToPropertyDictionary(object obj)
		{
			Dictionary<string,object> mod = new Dictionary<string,object>();
			foreach(var prop in obj.GetType().GetProperties()){
				// Indexer properties are skipped because GetValue would need index arguments.
				if(prop.CanRead && prop.GetIndexParameters().Length == 0){
					mod[prop.Name] = prop.GetValue(obj,null);
				}
			}
			return mod;
		}
		//processes JSON add operation
		private void processAdd(Model entity, AddPatch patch){
			//patch.P0 contains the match criteria or the push flag
			//i.e. matchObject { matchKey : propertyValue, ... }
			//i.e. { push : true }
			string attributeName = getAttributeName(patch);  
			if (patch.P0 is JObject)
			{
				JObject jsonObject = (JObject)patch.P0;
				Dictionary<string,object> matchObj = jsonObject.ToObject<Dictionary<string ,object>>();
				if(matchObj.ContainsKey(MATCH_OBJECT)){
					dynamic matchFunc = patch.P0.matchObject.ToObject<Dictionary<string, object>>();
					// The match criteria are passed as a dictionary, so hasMatches sees the same
					// shape as for JSON and typed input.
					if (entity.hasMatches(attributeName,matchFunc))
					{
						//replace the matching element rather than pushing a new one
						entity.replaceFirstAndRemoveRemaining(attributeName, patch.Value, matchFunc);
						return;
					}
					//if match not found push new JSON object
					entity.push(attributeName, patch.Value);
					return;
				}
				// The cast fails if "push" holds anything but a boolean; a push with a null value,
				// or a value already present, is dropped.
				if (matchObj.ContainsKey("push") && (bool)matchObj["push"] && patch.Value != null)
				{
					if (!entity.alreadyExists(attributeName, patch.Value))
					{
						//push new JSON object
						entity.push(attributeName, patch.Value);
						return;
					}
				}
			}
			else if (patch.P0 != null && patch.P0.push == true)
			{
				//e.g. add folder to list of folders checks the value of push and if true pushes the change
				entity.push(attributeName, patch.Value);
			}
		}
		private void processRemove(Model entity, RemovePatch patch){
			string attributeName = getAttributeName(patch);    
			if (patch.P0 is JObject){
				JObject jsonObject = (JObject)patch.P0;
				Dictionary<string,object> matchObj = jsonObject.ToObject<Dictionary<string ,object>>();
				if (matchObj.ContainsKey(MATCH_VALUE))
				{
					//{"op":"remove","path":"/assets/listener","matchValue":{"matchKey":"id","matchString":"30"}} 
					entity.popValue(attributeName, patch.P0.matchValue);
					return;
				}else if(matchObj.ContainsKey(MATCH_OBJECT)){
					var obj = patch.P0.matchObject.ToObject<Dictionary<string, object>>();
					entity.popObject(attributeName, obj);
					return;
				}		
			}
			else if (patch.P0 is JProperty)
			{//remove object from array
				JProperty jsonObject = (JProperty)patch.P0;
				// Converting a single JProperty to a dictionary fails unless its value shape
				// allows it.
				Dictionary<string, object> matchObj = jsonObject.ToObject<Dictionary<string ,object>>();
				if (matchObj.ContainsKey(MATCH_VALUE))
				{
					//{"op":"remove","path":"/assets/listener","matchValue":{"matchKey":"id","matchString":"30"}} 
					entity.popValue(attributeName, patch.P0.matchValue);
					return;
				}
				else if (matchObj.ContainsKey(MATCH_OBJECT))
				{
					//{"op":"remove","path":"/assets/listener","matchObject":{"matchKey":"protocol","matchString":"HTTP"}}
					entity.popObject(attributeName, patch.P0.matchObject);
					return;
				}
			}
			else if (patch.P0 != null)
			{//remove key and value from map
				// Typed match objects are flattened by reflection; matchObject is flattened once
				// more so popObject always gets a dictionary.
				Dictionary<string, object> matchObj = Patcher.ToPropertyDictionary(patch.P0);
				if (matchObj.ContainsKey(MATCH_OBJECT))
				{
					Dictionary<string, object> matchObject = ToPropertyDictionary(matchObj[MATCH_OBJECT]);
					entity.popObject(attributeName, matchObject);
					return;
				}else if (matchObj.ContainsKey (MATCH_VALUE)) {
					entity.popValue (attributeName, matchObj [MATCH_VALUE]);
				}
			}
		}
		private string getAttributeName(Patch patch){
			string[] pathSplit = patch.Path.Split('/');
			// The first segment after the leading slash names the attribute, e.g.
			// "/schedule/abc/projectName" gives "schedule"; a path with no slash throws here.
			return pathSplit[1];
		}
	}
}
