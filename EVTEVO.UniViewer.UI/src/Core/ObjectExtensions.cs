/*
 * Deep-copies objects with a Json.NET serialize-then-deserialize round trip, and compares two
 * objects by runtime type.
 */
using Newtonsoft.Json;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Contains various extensions of the <see cref="object"/>.
    /// </summary>
    public static class ObjectExtensions
    {
        public static T Clone<T>(this T entity)
            where T: class
        {
            if(entity == null) 
                return null;

            // Replace makes deserialization create new collections instead of adding to ones the
            // constructor already filled, so default items are not doubled.
            var settings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(entity), settings);
        }

        public static bool EqualsBasedOnType(this object left, object right)
        {
            // The check is one-directional. A base-typed left matches a derived right, but a
            // derived left with a base right gives false.
            return left != null && right != null && left.GetType().IsInstanceOfType(right);
        }
    }
}
