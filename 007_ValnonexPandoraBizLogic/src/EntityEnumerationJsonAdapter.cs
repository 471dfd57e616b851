using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>
    /// Class <see cref="EntityEnumerationJsonAdapter"/>
    /// This class is the json adapter for <see cref="EntityEnumeration" />
    /// </summary>
    public class EntityEnumerationJsonAdapter : IJsonAdapter<EntityEnumeration>
    {
        #region IJsonWriterAdapter

        /// <summary>
        /// Method <see cref="AdaptToJson{TSource}(TSource)" />
        /// This function creates a json object
        /// and fills it with the information of the <see cref="EntityEnumeration" />
        /// </summary>
        /// <param name="source">The source<see cref="TSource" /></param>
        /// <returns>The <see cref="object" /></returns>
        public object AdaptToJson<TSource>(TSource source) where TSource : EntityEnumeration
        {
            // Output shape, for example:
            // {"Name":"Color","Values":[{"Value":"R","DisplayString":"Red","Hidden":true,"Rank":3}]}.
            return new JObject
            {
                { "Name", source.Name },
                {
                    "Values", new JArray(source.Values.Select(s =>
                    {
                        var entityEnumerationValue = new JObject
                        {
                            { "Value", s.Value },
                            { "DisplayString", s.DisplayString }
                        };

                        // Hidden is written only when true; clients must treat a missing property
                        // as false.
                        if (s.Hidden)
                        {
                            entityEnumerationValue.Add("Hidden", s.Hidden);
                        }

                        int xt;

                        foreach (var keyValuePair in s.Extentions)
                        {
                            // Only a boxed int matches here; long, short, bool and other value
                            // types fall through to the string test and are dropped without
                            // output.
                            if (keyValuePair.Value is int)
                            {
                                xt = (int) keyValuePair.Value;
                                // JObject.Add throws if the key already exists, so an extension
                                // named "Value", "DisplayString" or (when set) "Hidden" makes the
                                // whole conversion fail.
                                entityEnumerationValue.Add(keyValuePair.Key, xt);

                            }
                            else
                            {
                                var s2 = keyValuePair.Value as string;
                                // Null, empty and non-string extension values are skipped, so the
                                // key is absent from the JSON rather than written as null or "".
                                if (s2 != null && !string.IsNullOrEmpty(s2))
                                {
                                    entityEnumerationValue.Add(keyValuePair.Key, s2);
                                }
                            }
                        }

                        return entityEnumerationValue;
                    }))
                }
            };
        }

        /// <summary>
        /// Method <see cref="AdaptToJson(object)" />
        /// Calls AdaptToJson
        /// </summary>
        /// <param name="source">The source<see cref="object" /></param>
        /// <returns>The <see cref="object" /></returns>
        public object AdaptToJson(object source)
        {
            // A source of another type throws InvalidCastException; a null source passes the cast
            // and then fails when its Name is read.
            return AdaptToJson((EntityEnumeration) source);
        }

        /// <summary>
        /// Method <see cref="CanWriteType(Type)" />
        /// Checks if type is assignable
        /// </summary>
        /// <param name="type">The type<see cref="Type" /></param>
        /// <returns>Returns a boolean value</returns>
        public bool CanWriteType(Type type)
        {
            return typeof(EntityEnumeration).IsAssignableFrom(type);
        }

        #endregion

        #region IJsonReaderAdapter

        /// <summary>
        /// Method <see cref="AdaptFromJson(Func{Type, Object})" />
        /// Throws a not supported exception
        /// </summary>
        /// <param name="fromJsonFactory">The fromJsonFactory<see cref="Func{Type, Object}" /></param>
        /// <returns>The <see cref="object" /></returns>
        public object AdaptFromJson(Func<Type, object> fromJsonFactory)
        {
            // Reading is not supported; only the writer half of the adapter works.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Method <see cref="CanReadType(Type)" />
        ///  Checks if type is assignable
        /// </summary>
        /// <param name="type">The type<see cref="Type" /></param>
        /// <returns>Returns a boolean value</returns>
        public bool CanReadType(Type type)
        {
            // This reports true even though every read method throws NotSupportedException, so a
            // caller choosing adapters by this check will reach that exception.
            return typeof(EntityEnumeration).IsAssignableFrom(type);
        }

        /// <summary>
        /// Method <see cref="AdaptFromJson{TSource}(Func{Type, Object})" />
        /// Throws a not supported exception
        /// </summary>
        /// <param name="fromJsonFactory">The fromJsonFactory<see cref="Func{Type, Object}" /></param>
        /// <returns>The <see cref="TSource" /></returns>
        public TSource AdaptFromJson<TSource>(Func<Type, object> fromJsonFactory) where TSource : EntityEnumeration
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Method <see cref="MapFromJson{TSource}(Func{Type, Object}, TSource)" />
        /// Throws a not supported exception
        /// </summary>
        /// <param name="fromJsonFactory">The fromJsonFactory<see cref="Func{Type, Object}" /></param>
        /// <param name="source">The source<see cref="TSource" /></param>
        /// <returns>The <see cref="TSource" /></returns>
        public TSource MapFromJson<TSource>(Func<Type, object> fromJsonFactory, TSource source) where TSource : EntityEnumeration
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
