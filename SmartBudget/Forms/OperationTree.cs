/*
 * Loads the relation tree for one operation number and lets the user pick or clear an operation in
 * document rows. The instance side stores the number and lets ObjectManager.PrepareManager drive
 * loading through the IGetable and ILoadResult members. GetRelation reads the outcome from
 * LoadResult after Load. The static side opens the DICTIONARY_OPER_PROV dictionary in
 * ShowSelectForm and returns the chosen row's values. ChangeOperation writes those values, or
 * DBNull when resetting, into the active row or into every row, and four public wrappers choose
 * the mode.
 */
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using KSCommon.Services;
using System;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Класс, который отвечает за работу с деревом операций
    /// </summary>
    public class OperationTree : IGetable, ILoadResult
    {
        /// <summary>
        /// The constructor overwrites this default, and it can become null if null is passed;
        /// GetFromWebService falls back to an empty string in that case.
        /// </summary>
        private readonly string m_operationNum = string.Empty;

        public OperationTree(string opNum)
        {
            m_operationNum = opNum;
        }

        public ServerResult GetRelation()
        {
            try
            {
                // When no manager can be prepared, null is returned instead of a ServerResult.
                ObjectManager objectManager = ObjectManager.PrepareManager(this);
                if (objectManager == null)
                {
                    return null;
                }
                // A null from Load and a failed LoadResult are both logged, but LoadResult is
                // returned in either case for the caller to inspect.
                if ((objectManager.Load() == null) || (!LoadResult.S))
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении дерева операций : {0}", LoadResult.L));
                }
                return LoadResult;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка получения дерева операций для operNum={0}. ", m_operationNum), ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        
        /// <summary>
        /// Выбрать операцию в дереве
        /// </summary>
        public static string[] ShowSelectForm(IDocBase doc, IDataCoordinates coords)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc", "Не инициализирован документ.");
            }

            // A null text at the coordinates returns null before the dictionary is loaded, so
            // ChangeOperation treats it like a cancellation.
            string sourceOperValue = doc.GetText(coords);
            if (sourceOperValue == null)
            {
                return null;
            }

            // Stays as four elements only when nothing is chosen; an empty first element then
            // means "no choice".
            string[] outValue = new string[4];

            const string key = "DICTIONARY_OPER_PROV";
            // The column order OPER, OPER_SNAME, CDEBIT, CCREDIT, OPER_SN fixes the positions 0 to
            // 4 that ChangeOperation reads from the result.
            Dictionary dictionary = Dictionary.PrepareDictionary(key, new[] { "OPER", "OPER_SNAME", "CDEBIT", "CCREDIT", "OPER_SN" });
            // If the dictionary cannot be loaded, null is returned, which ChangeOperation turns
            // into false.
            if (!dictionary.GetDictionaryWithProgress())
            {
                return null;
            }
            dictionary.MarkerEnabled = false;

            dictionary.Show();
            if (dictionary.Values != null)
            {
                outValue = dictionary.Values;
            }
            else
            {
                outValue[0] = String.Empty;
            }

            return outValue;
        }

        /// <summary>
        /// Изменить значение операции
        /// </summary>
        /// <param name="resetMode">true: Сбросить значения операции, false: Получить операцию из справочника</param>
        /// <param name="changeActive">false: проставить для всех строк, true: только для активной</param>
        private static bool ChangeOperation(IDocBase doc, IDataCoordinates coords, bool resetMode, bool changeActive)
        {
            object[] newValue;
            try
            {
                // A reset uses five DBNull values to clear the same five fields a selection would
                // fill. The string array from ShowSelectForm fits object[] through array
                // covariance.
                newValue = resetMode ? new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value } : ShowSelectForm(doc, coords);
                // Null means the selection was abandoned or failed, so the document is left
                // untouched and false is returned.
                if (newValue == null)
                {
                    return false;
                }
                // In select mode an empty first value means the user chose nothing, so true is
                // returned with no writes. Reset mode skips this check.
                if (!resetMode && Misc.IsStringEmpty(newValue[0]))
                {
                    return true;
                }

                // Only the active row is written; each companion field gets a value only if the
                // document has that column.
                if (changeActive)
                {
                    doc.SetValue(coords, newValue[0]);
                    // SmartCopy keeps the alias of the active coordinates and switches to
                    // OPER_SNAME; the same copy is then reused by changing only Field.
                    IDataCoordinates smartCopy = coords.SmartCopy(coords.Alias, "OPER_SNAME");
                    if (doc.HasColumn(smartCopy))
                    {
                        doc.SetValue(smartCopy, newValue[1]);
                    }
                    smartCopy.Field = "CDEBIT";
                    if (doc.HasColumn(smartCopy))
                    {
                        doc.SetValue(smartCopy, newValue[2]);
                    }
                    smartCopy.Field = "CCREDIT";
                    if (doc.HasColumn(smartCopy))
                    {
                        doc.SetValue(smartCopy, newValue[3]);
                    }
                    smartCopy.Field = "OPER_SN";
                    if (doc.HasColumn(smartCopy))
                    {
                        doc.SetValue(smartCopy, newValue[4]);
                    }
                }
                else
                {
                    // For every row index from 0 to rowCount-1 five fields are written. For
                    // example, three rows receive fifteen writes at most, since missing columns
                    // are skipped.
                    int rowCount = doc.GetRowCount(coords.Alias);
                    var mrc = new MultiRowCoord(coords.Alias, String.Empty);
                    for (int i = 0; i < rowCount; i++)
                    {
                        mrc.RowNum = i;
                        // Field must be reset to the source column on each pass, because the
                        // previous pass left it at OPER_SN.
                        mrc.Field = coords.Field;
                        doc.SetValue(mrc, newValue[0]);
                        mrc.Field = "OPER_SNAME";
                        if (doc.HasColumn(mrc))
                        {
                            doc.SetValue(mrc, newValue[1]);
                        }
                        mrc.Field = "CDEBIT";
                        if (doc.HasColumn(mrc))
                        {
                            doc.SetValue(mrc, newValue[2]);
                        }
                        mrc.Field = "CCREDIT";
                        if (doc.HasColumn(mrc))
                        {
                            doc.SetValue(mrc, newValue[3]);
                        }
                        mrc.Field = "OPER_SN";
                        if (doc.HasColumn(mrc))
                        {
                            doc.SetValue(mrc, newValue[4]);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method falls through to return false, possibly
                // after some fields were already written.
                ClientLogger.Error("Ошибка изменения(сброса) операции. ", ex);
            }
            return false;
        }

        /// <summary>
        /// Изменить значение операции в активной строке
        /// </summary>
        public static bool ChangeOperation(IDocBase doc, IDataCoordinates coords)
        {
            // Select mode, active row only.
            return ChangeOperation(doc, coords, false, true);
        }

        /// <summary>
        /// Изменить значение операции во всех строках
        /// </summary>
        public static bool ChangeOperationAll(IDocBase doc, IDataCoordinates coords)
        {
            // Select mode, applied to every row under the same alias.
            return ChangeOperation(doc, coords, false, false);
        }

        /// <summary>
        /// Сбросить значение операции:
        /// Изменить значение операции в активной строке
        /// </summary>
        public static bool ResetOperation(IDocBase doc, IDataCoordinates coords)
        {
            // Clears the active row to DBNull without opening the dictionary.
            return ChangeOperation(doc, coords, true, true);
        }

        /// <summary>
        /// Сбросить значение операции во всех строках
        /// </summary>
        public static bool ResetOperationAll(IDocBase doc, IDataCoordinates coords)
        {
            // Clears every row to DBNull without opening the dictionary.
            return ChangeOperation(doc, coords, true, false);
        }

        #region IGetable Members

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug("Получение дерева операций через Web сервис");
            try
            {
                // Single quotes in the operation number are doubled inside the quoted literal, so
                // O'1 becomes 'O''1'. The second argument is always 0.
                string query = String.Format("exec SELECT_OPER_RELATION '{0}', 0", (m_operationNum ?? String.Empty).Replace("'", "''"));
                // CommonUtils.GetDataSet runs the statement and returns its ServerResult.
                return CommonUtils.GetDataSet(query);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка получения дерева операций для operNum={0} через Web-сервис", m_operationNum), ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion

        #region ILoadResult Members

        /// <summary>
        /// Holds the load outcome that GetRelation reads after ObjectManager.Load.
        /// </summary>
        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
