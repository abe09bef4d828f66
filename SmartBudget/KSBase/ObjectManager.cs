using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Обработчик завершения загрузки объекта: объект и его данные (null - не загружен)
    /// </summary>
    public delegate void ObjectLoadedHandler(ILoadResult managedObject, object data);

    /// <summary>
    /// Загрузка объектов (IGetable) через веб-сервис и из локального кэша (ICacheable, Mapper.GetObjectPath).
    /// Кэшируемый объект берется из кэша, если он там есть и загрузка с сервера не требуется принудительно; после
    /// загрузки с сервера он сохраняется в кэш; без связи с сервисом берется из кэша
    /// </summary>
    public class ObjectManager
    {
        private readonly IGetable m_object;

        private ObjectManager(IGetable managedObject)
        {
            m_object = managedObject;
        }

        /// <summary>Загружать с сервера, даже если объект есть в кэше</summary>
        public bool ForceDownload { get; set; }

        /// <summary>Не сохранять в кэш объект, загруженный с сервера</summary>
        public bool SkipCacheSave { get; set; }

        /// <summary>Загрузка завершена (LoadAsync)</summary>
        public event ObjectLoadedHandler Loaded;

        /// <summary>
        /// Менеджер загрузки объекта; null - объект не загружаемый
        /// </summary>
        public static ObjectManager PrepareManager(object managedObject)
        {
            var getable = managedObject as IGetable;
            if (getable == null)
            {
                ClientLogger.Error(String.Format("Объект {0} не может быть загружен.", managedObject));
                return null;
            }
            return new ObjectManager(getable);
        }

        /// <summary>
        /// Загружает объект; возвращает его данные или null, результат - в LoadResult объекта
        /// </summary>
        public object Load()
        {
            ServerResult result;
            object data = null;
            var cacheable = m_object as ICacheable;
            try
            {
                if (cacheable != null && cacheable.IsCacheable && !ForceDownload && !cacheable.IsDownloadForced)
                {
                    data = LoadCached(m_object);
                }
                if (data != null)
                {
                    result = ServiceWrapper.GetResultObject(data, true);
                }
                else
                {
                    ServerGetResult sgr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                    if (sgr.S)
                    {
                        result = m_object.GetFromWebService(sgr.Service);
                        data = result.S && result is ServerQueryResult ? ((ServerQueryResult)result).D : null;
                        if (data != null && cacheable != null && cacheable.IsCacheable && !SkipCacheSave)
                        {
                            SaveAsObjectCache(m_object, data);
                        }
                    }
                    else
                    {
                        result = sgr;
                        if ((data = LoadCached(m_object)) != null)
                        {
                            result = ServiceWrapper.GetResultObject(data, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка загрузки объекта {0}. ", m_object), ex);
                result = ServiceWrapper.GetResultObject(null, ex);
                data = null;
            }
            var loadResult = m_object as ILoadResult;
            if (loadResult != null)
            {
                loadResult.LoadResult = result;
            }
            return data;
        }

        /// <summary>
        /// Загружает объект в фоне; по завершении - событие Loaded (если загрузку не отменили)
        /// </summary>
        public BackgroundWorker LoadAsync()
        {
            return Utils.StartToWork(
                (sender, e) =>
                {
                    e.Result = Load();
                    e.Cancel = ((BackgroundWorker)sender).CancellationPending;
                },
                (sender, e) =>
                {
                    if (!e.Cancelled && Loaded != null)
                    {
                        Loaded(m_object as ILoadResult, e.Error == null ? e.Result : null);
                    }
                });
        }

        /// <summary>
        /// Загружает объект, показывая курсор ожидания
        /// </summary>
        public void LoadWithProgress()
        {
            Cursor cursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                Load();
            }
            finally
            {
                Cursor.Current = cursor;
            }
        }

        /// <summary>Есть ли объект в кэше</summary>
        public static bool IsCached(object managedObject)
        {
            return managedObject is ICacheable && File.Exists(Mapper.GetObjectPath(managedObject));
        }

        /// <summary>Удаляет объект из кэша; true - удален</summary>
        public static bool DeleteFromCache(object managedObject)
        {
            try
            {
                if (!IsCached(managedObject))
                {
                    return false;
                }
                File.Delete(Mapper.GetObjectPath(managedObject));
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка удаления объекта {0} из кэша. ", managedObject), ex);
                return false;
            }
        }

        /// <summary>
        /// Восстанавливает объект из кэша; возвращает его данные, null - в кэше нет подходящих (читаемых) данных
        /// </summary>
        public static object LoadCached(object managedObject)
        {
            var cacheable = managedObject as ICacheable;
            if (cacheable == null || !IsCached(managedObject))
            {
                return null;
            }
            try
            {
                object data = ObjectSerializer.Deserialize(File.ReadAllBytes(Mapper.GetObjectPath(managedObject)), typeof(object));
                if (data == null || !cacheable.GetSerializeTypes().Any(t => t.IsInstanceOfType(data)))
                {
                    ClientLogger.Error(String.Format("Данные кэша объекта {0} не подходят.", managedObject));
                    return null;
                }
                return cacheable.LoadCached(data);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(String.Format("Ошибка чтения объекта {0} из кэша. ", managedObject), ex);
                return null;
            }
        }

        /// <summary>Сохраняет данные объекта в кэш</summary>
        public static void SaveAsObjectCache(object managedObject, object data)
        {
            string path = Mapper.GetObjectPath(managedObject);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (MemoryStream stream = ObjectSerializer.Serialize(data))
            {
                File.WriteAllBytes(path, stream.ToArray());
            }
        }
    }
}
