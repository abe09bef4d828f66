/*
 * Turns an object graph into bytes with BinaryFormatter and back, checking on the way back that
 * the result has the expected type.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Двоичная сериализация объектов, общая для клиента и сервера
    /// </summary>
    public static class ObjectSerializer
    {
        public static MemoryStream Serialize(object data)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, data);
            // The returned stream is positioned at its end, so a caller must rewind it or use
            // ToArray before reading.
            return stream;
        }

        public static object Deserialize(byte[] data, Type type)
        {
            object result = new BinaryFormatter().Deserialize(new MemoryStream(data));
            // A null result skips the type check and is returned as is.
            if (result != null && !type.IsInstanceOfType(result))
            {
                throw new InvalidCastException(string.Format("Ожидался {0}, получен {1}", type.FullName, result.GetType().FullName));
            }
            return result;
        }
    }
}
