/*
 * Serves the client's document-settings editor over SQL Server. It reads and writes per-document
 * setting values, where a user's own row overrides the shared row of user 0, and list selections
 * kept in doc_setting_refers. It also edits operation automats, stored as a tree in auto_items
 * with checked list items in auto_checks, and display formats. Every public method opens its own
 * SqlConnection and runs parameterized text commands through the private Table, Scalar, Exec and
 * Update helpers. Any exception becomes a failed ServerQueryResult via Fail, which logs it. Array
 * results are packed with Misc.SerializeAndCompress, and every cell passes through Str, so NULL
 * becomes an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.ApplicationBlocks.Data;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Настройки документов (редактор настроек клиента, SmartBudget/Settings): свойства настроек документа и их значения
    /// по пользователям (0 - общие), выбор из справочных списков (REFER), автомат операций (OPERATION)
    /// и форматы. Упакованные результаты - Misc.SerializeAndCompress.
    /// </summary>
    public static class DocSettingsService
    {
        /// <summary>
        /// Returned packed in place of XML when ExportOperations selects no element.
        /// </summary>
        private const string NoExport = "$NO_EXPORT$";
        /// <summary>
        /// Kind of a root tree element. Only rows of this kind get an operation number, both in
        /// ImportOperations and in the renumbering SQL, which repeats 'OPERATION' literally.
        /// </summary>
        private const string Operation = "OPERATION";
        /// <summary>
        /// Kind of a condition element, also written literally as 'AUTO_EXPR' in CondUpdate;
        /// FuncInsert uses it to recognize three-cell child groups.
        /// </summary>
        private const string Condition = "AUTO_EXPR";
        /// <summary>
        /// Joined with AND, OR or NOT by FunctionKind to form function kinds such as
        /// AUTO_OPERATOR_OR; FuncUpdate lists the three resulting strings literally in its SQL.
        /// </summary>
        private const string FunctionPrefix = "AUTO_OPERATOR_";

        #region Свойства настроек и их значения
        /// <summary>
        /// Описания свойств настроек документа с общими значениями. D - упакованный string[][], строка на свойство:
        /// {наименование, код, тип, "1" для пользовательского свойства или "", "1" если разрешен сброс для всех,
        /// значение, код справочного списка (для REFER)}
        /// </summary>
        public static ServerQueryResult GetDocumentSettings(string cS, string dC)
        {
            // The id "0" makes UserNo return 0, so the value subquery looks only at shared rows;
            // null ids keeps every property.
            return GetSubPropArr(cS, dC, "0", null);
        }

        /// <summary>
        /// Описания свойств ids (все, если ids пусто) настроек документа dC со значениями пользователя id
        /// (его собственными, иначе общими); формат D - как у GetDocumentSettings
        /// </summary>
        public static ServerQueryResult GetSubPropArr(string cS, string dC, string id, string[] ids)
        {
            try
            {
                // The correlated subquery picks one value per property: with users in (0, @user)
                // ordered descending, a user's own row wins over the shared one. Example: shared
                // value A and user 5's value B give B for user 5 and A for user 7. Columns are
                // selected in the order of the D layout, and properties come in orders sequence.
                DataTable table = Table(cS,
                    "select name, property, type, case when users = 1 then '1' else '' end as user_flag, reset_all, " +
                    "(select top 1 v.value from settings v where v.object = s.object and v.property = s.property and v.users in (0, @user) order by v.users desc) as value, " +
                    "extra from doc_settings s where object = @object order by orders",
                    P("@object", dC), P("@user", UserNo(id)));
                // Property codes are matched case-insensitively; every cell, including a NULL
                // extra, becomes a string through Str.
                string[][] result = table.Rows.Cast<DataRow>()
                    .Where(r => ids == null || ids.Length == 0 || ids.Contains(Str(r["property"]), StringComparer.OrdinalIgnoreCase))
                    .Select(r => r.ItemArray.Select(Str).ToArray()).ToArray();
                return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка получения настроек документа.", cS, e);
            }
        }

        /// <summary>
        /// Пользователи, чьи настройки можно править. D - упакованный string[][] {id, имя};
        /// gS - первой строкой общие настройки {"0", "Все пользователи"}
        /// </summary>
        public static ServerQueryResult GetUserList(string cS, bool gS)
        {
            try
            {
                // A user without a full name is listed under the name column.
                DataTable table = Table(cS, "select uid, isnull(full_name, name) as name from s_users order by uid");
                var result = new List<string[]>();
                if (gS)
                {
                    // When the client later sends this pseudo-user back as a user id, UserNo maps
                    // "0" to the shared rows.
                    result.Add(new[] { "0", "Все пользователи" });
                }
                result.AddRange(table.Rows.Cast<DataRow>().Select(r => new[] { Str(r[0]), Str(r[1]) }));
                return new ServerQueryResult(Misc.SerializeAndCompress(result.ToArray()), true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка получения списка пользователей.", cS, e);
            }
        }

        /// <summary>
        /// Сохранить значение свойства; pms = {код документа, код свойства, id пользователя}.
        /// Значение непользовательского свойства сохраняется общим
        /// </summary>
        public static ServerQueryResult SaveParamValue(string cS, string[] pms, string prVl)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // Owner throws for an unknown property. SetValue replaces the row of the
                    // chosen owner, so for a non-user property every user writes the same shared
                    // value.
                    SetValue(sc, pms[0], pms[1], Owner(sc, pms[0], pms[1], pms[2]), prVl);
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка сохранения значения настройки.", cS, e);
            }
        }

        /// <summary>
        /// Значение свойства для пользователя (его собственное, иначе общее); ps = {код документа, код свойства, id пользователя}.
        /// D - строка
        /// </summary>
        public static ServerQueryResult GetPropertyValue(string cS, string[] ps)
        {
            return ResetValues(cS, ps, false, false);
        }

        /// <summary>
        /// Сбросить собственное значение пользователя (и его выбор из списка) к общему; D - действующее значение
        /// </summary>
        public static ServerQueryResult ResetProperty(string cS, string[] ps)
        {
            return ResetValues(cS, ps, true, false);
        }

        /// <summary>
        /// Сбросить собственные значения всех пользователей к общему, если свойство это разрешает; D - общее значение
        /// </summary>
        public static ServerQueryResult ResetPropValueAll(string cS, string[] ps)
        {
            return ResetValues(cS, ps, true, true);
        }

        /// <summary>
        /// Shared worker for reading and resetting. With reset false it only reads the effective
        /// value. A reset without all removes one user's own rows, and a reset with all removes
        /// every user's own rows after checking reset_all. Shared rows (users = 0) are never
        /// deleted here.
        /// </summary>
        private static ServerQueryResult ResetValues(string cS, string[] ps, bool reset, bool all)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // A missing or empty user id gives 0. A single-user reset then deletes
                    // nothing, because users <> 0 and users = 0 never hold together.
                    int user = UserNo(ps.Length > 2 ? ps[2] : null);
                    // Only a reset_all that reads as "1" allows the wide reset. An unknown
                    // property yields null, which Str turns into "" and so refuses. The refusal is
                    // returned directly without being logged.
                    if (all && !"1".Equals(Str(Scalar(sc, "select reset_all from doc_settings where object = @object and property = @property",
                        P("@object", ps[0]), P("@property", ps[1])))))
                    {
                        return new ServerQueryResult(null, false, "Сброс настройки для всех пользователей не разрешен.", "Сброс для всех не разрешен: " + ps[1]);
                    }
                    if (reset)
                    {
                        // Value rows and list selections are removed in one batch, so after a
                        // reset the user again sees the shared selection in GetReferData.
                        Exec(sc, "delete from settings where object = @object and property = @property and users <> 0 and (@all = 1 or users = @user); " +
                            "delete from doc_setting_refers where object = @object and property = @property and users <> 0 and (@all = 1 or users = @user)",
                            P("@object", ps[0]), P("@property", ps[1]), P("@user", user), P("@all", all ? 1 : 0));
                    }
                    // After a wide reset the shared value is reported. Otherwise it is the user's
                    // effective value, which after a reset is the shared one.
                    return new ServerQueryResult(GetValue(sc, ps[0], ps[1], all ? 0 : user), true);
                }
            }
            catch (Exception e)
            {
                return Fail(reset ? "Ошибка сброса значения настройки." : "Ошибка получения значения настройки.", cS, e);
            }
        }
        #endregion

        #region REFER: выбор из справочного списка
        /// <summary>
        /// Данные выбора; ps = {код документа, код свойства, тип, код справочного списка, id пользователя}.
        /// D - упакованный string[][][]: [0] колонки {ключ, заголовок, вид: check - отметка, key - скрытый ключ, text},
        /// [1] строки значений по колонкам, [2][0][0] код списка, [2][1] отмеченные ключи,
        /// [3][0] форматы отображения в кавычках: ничего не выбрано, выбран один ({КОЛОНКА} - значение колонки),
        /// выбрано несколько (к нему дописывается число), выбраны все
        /// </summary>
        public static ServerQueryResult GetReferData(string cS, string[] ps)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The formats query also proves the list exists; an unknown code throws and
                    // ends in Fail.
                    DataTable formats = Table(sc, "select fmt_none, fmt_one, fmt_many, fmt_all from refer_lists where code = @list", P("@list", ps[3]));
                    if (formats.Rows.Count == 0)
                    {
                        throw new ArgumentException("Справочный список не найден: " + ps[3]);
                    }
                    // Checked links belong to whoever owns the effective value: max(users) over
                    // settings rows of 0 and the user is the user id when an own row exists, else
                    // 0. When no settings row exists at all, max returns NULL, users = NULL
                    // matches nothing and no link is checked.
                    string[] checkedLinks = Column(Table(sc,
                        "select link from doc_setting_refers where object = @object and property = @property and users = " +
                        "(select max(users) from settings where object = @object and property = @property and users in (0, @user)) order by link",
                        P("@object", ps[0]), P("@property", ps[1]), P("@user", UserNo(ps[4]))));
                    // Each list item becomes {"true"/"false", link, code, name}, in the same order
                    // as the four column descriptors below; the check uses exact string comparison
                    // against checkedLinks.
                    string[][] rows = Table(sc, "select link, code, name from refer_items where list = @list order by code", P("@list", ps[3]))
                        .Rows.Cast<DataRow>()
                        .Select(r => new[] { checkedLinks.Contains(Str(r["link"])) ? "true" : "false", Str(r["link"]), Str(r["code"]), Str(r["name"]) })
                        .ToArray();
                    // Each of the four format strings is wrapped in double quotes; a NULL format
                    // becomes an empty pair of quotes.
                    string[][][] result =
                    {
                        new[] { new[] { "CHECK", "Выбор", "check" }, new[] { "LINK", "", "key" }, new[] { "CODE", "Код", "text" }, new[] { "NAME", "Наименование", "text" } },
                        rows,
                        new[] { new[] { ps[3] }, checkedLinks },
                        new[] { formats.Rows[0].ItemArray.Select(f => "\"" + Str(f) + "\"").ToArray() }
                    };
                    return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка получения данных справочного списка.", cS, e);
            }
        }

        /// <summary>
        /// Сохранить выбор: ключи stVls отметить, ключи chLs снять (разница с выбором из GetReferData),
        /// dpVl - отображаемое значение свойства. Первое собственное сохранение пользователя начинается с общего выбора
        /// </summary>
        public static ServerQueryResult SaveRefers(string cS, string[] ps, string dN, string[] stVls, string[] chLs, string dpVl)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    int owner = Owner(sc, ps[0], ps[1], ps[4]);
                    // When the owner is a real user with no own settings row yet, the shared
                    // selection is first copied to that user, so the changes below apply to that
                    // copy. This must run before SetValue, which creates that row and would make
                    // the not exists test skip the copy; for owner 0 the @owner <> 0 test skips
                    // it.
                    Exec(sc, "insert into doc_setting_refers (object, property, users, link) select object, property, @owner, link from doc_setting_refers r " +
                        "where object = @object and property = @property and users = 0 and @owner <> 0 " +
                        "and not exists (select 1 from settings where object = @object and property = @property and users = @owner)",
                        P("@object", ps[0]), P("@property", ps[1]), P("@owner", owner));
                    SetValue(sc, ps[0], ps[1], owner, dpVl);
                    // Removals run before additions and null arrays count as empty, so a link
                    // listed in both ends up checked.
                    foreach (string link in chLs ?? new string[0])
                    {
                        Exec(sc, "delete from doc_setting_refers where object = @object and property = @property and users = @owner and link = @link",
                            P("@object", ps[0]), P("@property", ps[1]), P("@owner", owner), P("@link", link));
                    }
                    foreach (string link in stVls ?? new string[0])
                    {
                        // A link is added only if it is an item of list dN and is not yet selected
                        // by the owner; unknown links are ignored and repeats create no duplicate
                        // rows.
                        Exec(sc, "insert into doc_setting_refers (object, property, users, link) select @object, @property, @owner, link from refer_items i " +
                            "where list = @list and link = @link and not exists (select 1 from doc_setting_refers " +
                            "where object = @object and property = @property and users = @owner and link = i.link)",
                            P("@object", ps[0]), P("@property", ps[1]), P("@owner", owner), P("@list", dN), P("@link", link));
                    }
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка сохранения выбора из справочного списка.", cS, e);
            }
        }
        #endregion

        #region OPERATION: автомат операций
        /// <summary>
        /// Автомат операций свойства pC документа dC. D - упакованный string[][][]:
        /// [0][0] {id автомата, код свойства, id автомата, код документа, справочник операций, "true"/"false" - разрешено
        /// пересоздание, заголовок}; [1] поля условий {наименование, код, тип, список значений или справочник};
        /// [2] элементы дерева в порядке обхода в глубину {id, текст, вид, id родителя, тип значения, список значений, ""}
        /// </summary>
        public static ServerQueryResult GetOperData(string cS, string dC, string pC)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // link is selected twice to fill positions 0 and 2 of the D row, and allow_sql
                    // is rendered as "true"/"false".
                    DataTable automat = Table(sc, "select link, property, link, object, list, case when allow_sql = 1 then 'true' else 'false' end, caption " +
                        "from automats where object = @object and property = @property", P("@object", dC), P("@property", pC));
                    if (automat.Rows.Count == 0)
                    {
                        throw new ArgumentException(string.Format("Автомат не найден: {0} {1}", dC, pC));
                    }
                    string automatId = Str(automat.Rows[0][0]);
                    string[][] fields = Table(sc, "select name, code, type, vals from auto_fields where automat = @automat order by orders", P("@automat", automatId))
                        .Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(Str).ToArray()).ToArray();
                    // Branches with null roots walks every operation and its descendants, so
                    // parents precede children in the tree list.
                    string[][] tree = Branches(Items(sc, automatId), null).Select(TreeRow).ToArray();
                    string[][][] result = { new[] { automat.Rows[0].ItemArray.Select(Str).ToArray() }, fields, tree };
                    return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка получения автомата операций.", cS, e);
            }
        }

        /// <summary>
        /// Вставить операцию с номером num и кодом code в автомат aId документа dcId; D - id операции
        /// </summary>
        public static ServerQueryResult InsertOperation(string cS, string aId, string dcId, string num, string code)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The automat must belong to document dcId, and the returned link becomes the
                    // element's automat. A non-numeric num makes int.Parse throw, which is
                    // reported through Fail.
                    object automat = Scalar(sc, "select link from automats where link = @automat and object = @object", P("@automat", aId), P("@object", dcId));
                    if (automat == null)
                    {
                        throw new ArgumentException(string.Format("Автомат {0} документа {1} не найден", aId, dcId));
                    }
                    // A null parent makes the operation a root element; its number is stored as
                    // given.
                    return new ServerQueryResult(InsertItem(sc, automat, null, Operation, int.Parse(num), code, null, null, null), true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка вставки операции.", cS, e);
            }
        }

        /// <summary>
        /// Удалить операцию oid автомата aN документа dC со всеми ее элементами; следующие операции сдвигаются на номер вверх
        /// </summary>
        public static ServerQueryResult OperDelete(string cS, string aN, string dC, string oid, string num)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The number is read from the database rather than taken from num, which only
                    // appears in the error text. The joins also confirm the element is an
                    // operation of automat aN of document dC.
                    object stored = Scalar(sc, "select i.num from auto_items i join automats a on a.link = i.automat " +
                        "where i.link = @link and i.kind = 'OPERATION' and a.link = @automat and a.object = @object",
                        P("@link", oid), P("@automat", aN), P("@object", dC));
                    if (stored == null)
                    {
                        throw new ArgumentException(string.Format("Операция {0} (номер {1}) автомата {2} не найдена", oid, num, aN));
                    }
                    // The stored number was read before the delete, so the shift below still knows
                    // where the gap is.
                    CascadeDelete(sc, oid);
                    // Operations after the gap move up by one. Example: with operations numbered 1
                    // to 4, deleting number 2 renumbers 3 and 4 to 2 and 3.
                    Exec(sc, "update auto_items set num = num - 1 where automat = @automat and kind = 'OPERATION' and num > @num",
                        P("@automat", aN), P("@num", stored));
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка удаления операции.", cS, e);
            }
        }

        /// <summary>
        /// Удалить элемент дерева (функцию или условие) со всеми вложенными
        /// </summary>
        public static ServerQueryResult ItemCascadeDelete(string cS, string ln)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // No automat or kind check is made here: any element id is removed with its
                    // subtree.
                    CascadeDelete(sc, ln);
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка удаления элемента автомата.", cS, e);
            }
        }

        /// <summary>
        /// Отмеченные элементы справочника условия ln автомата aN документа dC; D - упакованный string[]
        /// </summary>
        public static ServerQueryResult GetConditionCheckedCodes(string cS, string dC, string aN, string ln)
        {
            try
            {
                // The joins tie the item to automat aN of document dC; a mismatch returns an empty
                // array instead of an error.
                string[] links = Column(Table(cS, "select c.link from auto_checks c join auto_items i on i.link = c.item join automats a on a.link = i.automat " +
                    "where c.item = @item and a.link = @automat and a.object = @object order by c.link",
                    P("@item", ln), P("@automat", aN), P("@object", dC)));
                return new ServerQueryResult(Misc.SerializeAndCompress(links), true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка получения отмеченных элементов условия.", cS, e);
            }
        }

        /// <summary>
        /// Вставить функцию fT (AND, OR, NOT) под элемент pLn и перенести под нее элементы chO
        /// (по порядку: вид, id и, для условия, код поля); D - id функции
        /// </summary>
        public static ServerQueryResult FuncInsert(string cS, string fT, string pLn, string[] chO)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The function is added under pLn in pLn's automat; AutomatOf throws when pLn
                    // does not exist.
                    string id = InsertItem(sc, AutomatOf(sc, pLn), pLn, FunctionKind(fT), null, null, null, null, null);
                    // chO is a flat list of groups: a condition group has three cells (kind, id,
                    // field code), any other group has two (kind, id). Example: {AUTO_EXPR, 12,
                    // F1, AUTO_OPERATOR_OR, 15} moves 12 and 15. The i + 1 < Length test stops at
                    // an incomplete trailing group, and kinds are compared case-insensitively.
                    for (int i = 0; chO != null && i + 1 < chO.Length; i += Condition.Equals(chO[i], StringComparison.OrdinalIgnoreCase) ? 3 : 2)
                    {
                        // The automat subquery limits the move to elements of the new function's
                        // automat; an id from elsewhere stays where it is, without an error.
                        Exec(sc, "update auto_items set parent = @parent where link = @link and automat = (select automat from auto_items where link = @parent)",
                            P("@parent", id), P("@link", chO[i + 1]));
                    }
                    return new ServerQueryResult(id, true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка вставки функции.", cS, e);
            }
        }

        /// <summary>
        /// Изменить вид функции oId на fT и ее родителя на pLn
        /// </summary>
        public static ServerQueryResult FuncUpdate(string cS, string oId, string fT, string pLn)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The kind filter makes Update throw for operations and conditions as well as
                    // for a missing id, since exactly one row must change.
                    Update(sc, "update auto_items set kind = @kind, parent = @parent where link = @link and kind in ('AUTO_OPERATOR_AND', 'AUTO_OPERATOR_OR', 'AUTO_OPERATOR_NOT')",
                        P("@kind", FunctionKind(fT)), P("@parent", pLn), P("@link", oId));
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка изменения функции.", cS, e);
            }
        }

        /// <summary>
        /// Вставить условие под элемент pLn. cVls = {тип значения, функция сравнения, список значений или справочник,
        /// значение (для списка - номер в нем с 1), код поля}; chs - отмеченные элементы справочника или null. D - id условия
        /// </summary>
        public static ServerQueryResult CondInsert(string cS, string[] cVls, string[] chs, string pLn)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // Of cVls only the field code [4], the comparison function [1] and the value
                    // [3] are stored; the value type [0] and the list [2] are not written.
                    string id = InsertItem(sc, AutomatOf(sc, pLn), pLn, Condition, null, null, cVls[4], cVls[1], cVls[3]);
                    // Checks are stored under the new id; a null chs leaves the condition without
                    // checks.
                    SaveChecks(sc, id, chs);
                    return new ServerQueryResult(id, true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка вставки условия.", cS, e);
            }
        }

        /// <summary>
        /// Изменить условие oId (параметры - как у CondInsert); chs == null оставляет отмеченные элементы прежними
        /// </summary>
        public static ServerQueryResult CondUpdate(string cS, string oId, string[] cVls, string[] chs, string pLn)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // Only an AUTO_EXPR row matches, so another kind or a missing id makes Update
                    // throw.
                    Update(sc, "update auto_items set parent = @parent, field = @field, func = @func, value = @value where link = @link and kind = 'AUTO_EXPR'",
                        P("@parent", pLn), P("@field", cVls[4]), P("@func", cVls[1]), P("@value", cVls[3]), P("@link", oId));
                    // An empty chs array removes every check of the condition.
                    SaveChecks(sc, oId, chs);
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка изменения условия.", cS, e);
            }
        }

        /// <summary>
        /// Пересоздать процедуру автомата aN свойства propertyCode (процедура automat_generate), если это разрешено
        /// </summary>
        public static ServerQueryResult GenerateAutomatSql(string cS, string aN, string propertyCode)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // Only a scalar of exactly 1 counts as success. A NULL or missing result
                    // converts to 0 and is reported as not allowed, without logging.
                    if (Convert.ToInt32(Scalar(sc, "exec automat_generate @automat, @property", P("@automat", aN), P("@property", propertyCode))) != 1)
                    {
                        return new ServerQueryResult(null, false, "Пересоздание автомата не разрешено.", "Автомат не пересоздан: " + aN);
                    }
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка пересоздания автомата.", cS, e);
            }
        }

        /// <summary>
        /// Выгрузить операции lns (все при alEx) автомата aN свойства propertyCode с их элементами.
        /// D - упакованный текст (XML набора данных automat: item, check) или "$NO_EXPORT$", если выгружать нечего
        /// </summary>
        public static ServerQueryResult ExportOperations(string cS, string aN, string propertyCode, string[] lns, bool alEx)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The automat must belong to propertyCode, otherwise the export fails through
                    // Fail.
                    CheckAutomat(sc, aN, propertyCode);
                    DataTable items = Items(sc, aN);
                    // alEx exports every root. Otherwise only roots whose link is in lns are
                    // taken, so ids of non-root elements select nothing, and a null or empty lns
                    // ends in the NoExport marker.
                    List<DataRow> rows = Branches(items, alEx ? null : (lns ?? new string[0]));
                    if (rows.Count == 0)
                    {
                        return new ServerQueryResult(Misc.SerializeAndCompress(NoExport), true);
                    }
                    DataSet ds = new DataSet("automat");
                    // Clone copies the schema of the joined item query, including op_name and the
                    // field columns, without rows; the rows are then imported in depth-first
                    // order.
                    ds.Tables.Add(items.Clone());
                    ds.Tables[0].TableName = "item";
                    rows.ForEach(r => ds.Tables[0].ImportRow(r));
                    HashSet<string> links = new HashSet<string>(rows.Select(r => Str(r["link"])));
                    DataTable checks = Table(sc, "select c.item, c.link from auto_checks c join auto_items i on i.link = c.item where i.automat = @automat order by c.item, c.link",
                        P("@automat", aN));
                    checks.TableName = "check";
                    // All checks of the automat were read, and those whose item was not exported
                    // are marked deleted. AcceptChanges drops the marked rows, so the copied table
                    // holds only checks of exported elements.
                    checks.Rows.Cast<DataRow>().Where(r => !links.Contains(Str(r["item"]))).ToList().ForEach(r => r.Delete());
                    checks.AcceptChanges();
                    ds.Tables.Add(checks.Copy());
                    StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
                    // WriteSchema embeds the column types, so ImportOperations can restore them
                    // with XmlReadMode.ReadSchema.
                    ds.WriteXml(text, XmlWriteMode.WriteSchema);
                    return new ServerQueryResult(Misc.SerializeAndCompress(text.ToString()), true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка выгрузки автомата.", cS, e);
            }
        }

        /// <summary>
        /// Загрузить операции из текста ExportOperations в автомат aN свойства propertyCode: с rp прежние операции
        /// удаляются, иначе новые нумеруются после них
        /// </summary>
        public static ServerQueryResult ImportOperations(string cS, string aN, string propertyCode, string imDt, bool rp)
        {
            try
            {
                DataSet ds = new DataSet();
                // The text must carry tables named item and check as ExportOperations writes them;
                // without an item table it is rejected.
                ds.ReadXml(new StringReader(imDt), XmlReadMode.ReadSchema);
                if (ds.Tables["item"] == null)
                {
                    throw new ArgumentException("Текст не является выгрузкой автомата.");
                }
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    CheckAutomat(sc, aN, propertyCode);
                    if (rp)
                    {
                        // Checks are deleted first, because their subquery finds the automat's
                        // items only while those still exist.
                        Exec(sc, "delete from auto_checks where item in (select link from auto_items where automat = @automat); delete from auto_items where automat = @automat",
                            P("@automat", aN));
                    }
                    // Imported operations are numbered after the highest remaining number, and
                    // their stored num is ignored. Example: with operations 1 to 3 left, two
                    // imported operations get 4 and 5; after a replace they start at 1.
                    int num = Convert.ToInt32(Scalar(sc, "select isnull(max(num), 0) from auto_items where automat = @automat and kind = 'OPERATION'", P("@automat", aN)));
                    Dictionary<string, string> map = new Dictionary<string, string>();
                    // Branches yields parents before children, so map already holds a parent's new
                    // id when a child is inserted. Rows whose parent chain does not reach a root
                    // are never visited and are skipped.
                    foreach (DataRow r in Branches(ds.Tables["item"], null))
                    {
                        string kind = Str(r["kind"]);
                        // map translates exported links to the identities created here; operations
                        // take the next number and other kinds get NULL.
                        map[Str(r["link"])] = InsertItem(sc, aN, r["parent"] is DBNull ? null : map[Str(r["parent"])], kind,
                            Operation.Equals(kind) ? (int?)++num : null, r["code"], r["field"], r["func"], r["value"]);
                    }
                    DataTable checks = ds.Tables["check"];
                    // Checks are grouped by their exported item id and stored under that item's
                    // new id. A check whose item was not imported makes the map lookup throw,
                    // which ends the import through Fail.
                    foreach (IGrouping<string, DataRow> item in (checks == null ? new DataRow[0] : checks.Rows.Cast<DataRow>()).GroupBy(r => Str(r["item"])))
                    {
                        SaveChecks(sc, map[item.Key], item.Select(r => Str(r["link"])).ToArray());
                    }
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка загрузки автомата.", cS, e);
            }
        }
        #endregion

        #region Форматы
        /// <summary>
        /// Форматы свойства pC (всех, если pC пусто) документа dC для пользователя uId (собственные, иначе общие).
        /// D - упакованный string[][][]: [0][0] {id запроса форматов пользователя}, [1] строки {свойство, заголовок, формат, значение}
        /// </summary>
        public static ServerQueryResult GetFmtData(string cS, string dC, string pC, string uId)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The format query id is read like any setting of the document: own value
                    // first, else shared.
                    string[][][] result =
                    {
                        new[] { new[] { GetValue(sc, dC, "FMT_QUERY_ID", UserNo(uId)) } },
                        Formats(sc, dC, pC, uId).Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(Str).ToArray()).ToArray()
                    };
                    return new ServerQueryResult(Misc.SerializeAndCompress(result), true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка получения форматов.", cS, e);
            }
        }

        /// <summary>
        /// Запомнить id запроса форматов документа dC для пользователя uId
        /// </summary>
        public static ServerQueryResult SetFmtQueryId(string cS, string dC, string qId, string uId)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // The id is written under the user's number directly, without the Owner check
                    // used for document properties, so an empty uId writes the shared value.
                    SetValue(sc, dC, "FMT_QUERY_ID", UserNo(uId), qId);
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка сохранения запроса форматов.", cS, e);
            }
        }

        /// <summary>
        /// Сохранить формат свойства pC документа dC для пользователя uId: заголовок, формат, значение
        /// </summary>
        public static ServerQueryResult SaveFmtPrim(string cS, string dC, string pC, string caption, string format, string value, string uId)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // Delete then insert keeps at most one format row per document, property and
                    // user.
                    Exec(sc, "delete from doc_formats where object = @object and property = @property and users = @user; " +
                        "insert into doc_formats (object, property, users, caption, format, value) values (@object, @property, @user, @caption, @format, @value)",
                        P("@object", dC), P("@property", pC), P("@user", UserNo(uId)), P("@caption", caption), P("@format", format), P("@value", value));
                }
                return new ServerQueryResult(null, true);
            }
            catch (Exception e)
            {
                return Fail("Ошибка сохранения формата.", cS, e);
            }
        }

        /// <summary>
        /// Выгрузить форматы; exP = {код документа, id пользователя}. D - упакованный текст (XML таблицы format)
        /// </summary>
        public static ServerQueryResult ExportFmtPrim(string cS, string[] exP)
        {
            try
            {
                using (SqlConnection sc = new SqlConnection(cS))
                {
                    // An empty property code selects all properties; a missing user entry gives
                    // the shared formats.
                    DataTable table = Formats(sc, exP[0], "", exP.Length > 1 ? exP[1] : null);
                    // The table is renamed so that its XML elements are called format.
                    table.TableName = "format";
                    StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
                    table.WriteXml(text, XmlWriteMode.WriteSchema);
                    return new ServerQueryResult(Misc.SerializeAndCompress(text.ToString()), true);
                }
            }
            catch (Exception e)
            {
                return Fail("Ошибка выгрузки форматов.", cS, e);
            }
        }

        /// <summary>
        /// For each property the user's rows are taken when the user has any, else the shared ones:
        /// max(users) over 0 and the user picks the owner per property. A null pC is sent as "",
        /// which matches every property.
        /// </summary>
        private static DataTable Formats(SqlConnection sc, string dC, string pC, string uId)
        {
            return Table(sc, "select property, caption, format, value from doc_formats f where object = @object and (@property = '' or property = @property) " +
                "and users = (select max(users) from doc_formats where object = f.object and property = f.property and users in (0, @user)) order by property",
                P("@object", dC), P("@property", pC ?? ""), P("@user", UserNo(uId)));
        }
        #endregion

        #region Общие
        private static ServerQueryResult Fail(string message, string connectionString, Exception e)
        {
            // The connection parameters are logged with the message; the result carries message as
            // user text and the exception text as detail.
            Logger.Error(string.Format("{0} {1}", message, Utils.GetConnParams(connectionString)), e);
            return new ServerQueryResult(null, false, message, e.Message);
        }

        private static SqlParameter P(string name, object value)
        {
            // A null value becomes DBNull so the parameter is sent as SQL NULL; SqlClient does not
            // send a parameter whose value is null at all.
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        private static string Str(object value)
        {
            // NULL cells and null objects become "". Numbers and dates use the invariant culture,
            // so the strings do not depend on the server's culture.
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string[] Column(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(r => Str(r[0])).ToArray();
        }

        /// <summary>
        /// Номер пользователя: пусто - 0 (общие настройки)
        /// </summary>
        private static int UserNo(string uid)
        {
            // A non-numeric id makes int.Parse throw; the public callers catch it and report it
            // through Fail.
            return Misc.IsStringEmpty(uid) ? 0 : int.Parse(uid, CultureInfo.InvariantCulture);
        }

        private static DataTable Table(string cS, string sql, params SqlParameter[] ps)
        {
            // The connection is disposed after the query; the filled DataTable stays usable
            // without it.
            using (SqlConnection sc = new SqlConnection(cS))
            {
                return Table(sc, sql, ps);
            }
        }

        private static DataTable Table(SqlConnection sc, string sql, params SqlParameter[] ps)
        {
            // Only the first result table is returned.
            return SqlHelper.ExecuteDataset(sc, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(sc.ConnectionString), ps).Tables[0];
        }

        private static object Scalar(SqlConnection sc, string sql, params SqlParameter[] ps)
        {
            object value = SqlHelper.ExecuteScalar(sc, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(sc.ConnectionString), ps);
            // DBNull and null both come back as null, so callers test one value for a missing row
            // or a NULL column.
            return value is DBNull ? null : value;
        }

        private static void Exec(SqlConnection sc, string sql, params SqlParameter[] ps)
        {
            SqlHelper.ExecuteNonQuery(sc, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(sc.ConnectionString), ps);
        }

        /// <summary>
        /// Изменение ровно одного элемента, иначе исключение
        /// </summary>
        private static void Update(SqlConnection sc, string sql, params SqlParameter[] ps)
        {
            // Zero or several changed rows both throw; callers filter by id and kind, so the
            // message speaks of a missing element.
            if (SqlHelper.ExecuteNonQuery(sc, CommandType.Text, sql, Utils.ExtSqlCmdTimeout(sc.ConnectionString), ps) != 1)
            {
                throw new ArgumentException("Элемент автомата не найден.");
            }
        }

        /// <summary>
        /// Чье значение сохраняется: пользователя uid для пользовательского свойства, иначе общее (0)
        /// </summary>
        private static int Owner(SqlConnection sc, string dC, string pC, string uid)
        {
            // Yields the user's number when the property's users flag is 1, otherwise 0. Example:
            // flag 1 with uid "5" gives 5; flag 0 gives 0 for any uid. A missing doc_settings row
            // gives null and an exception.
            object owner = Scalar(sc, "select case when users = 1 then @user else 0 end from doc_settings where object = @object and property = @property",
                P("@object", dC), P("@property", pC), P("@user", UserNo(uid)));
            if (owner == null)
            {
                throw new ArgumentException(string.Format("Настройка {0} документа {1} не найдена", pC, dC));
            }
            return Convert.ToInt32(owner);
        }

        /// <summary>
        /// Значение свойства объекта (настройки settings): собственное пользователя user, иначе общее (users = 0)
        /// </summary>
        private static string GetValue(SqlConnection sc, string dC, string pC, int user)
        {
            // users in (0, @user) ordered descending puts an own row before the shared one, and no
            // row gives "". With user 0 only shared rows qualify.
            return Str(Scalar(sc, "select top 1 value from settings where object = @object and property = @property and users in (0, @user) order by users desc",
                P("@object", dC), P("@property", pC), P("@user", user)));
        }

        private static void SetValue(SqlConnection sc, string dC, string pC, int user, string value)
        {
            // Delete before insert gives replace semantics: at most one row per object, property
            // and user, whatever existed before.
            Exec(sc, "delete from settings where object = @object and property = @property and users = @user; " +
                "insert into settings (object, property, users, value) values (@object, @property, @user, @value)",
                P("@object", dC), P("@property", pC), P("@user", user), P("@value", value));
        }

        private static void CheckAutomat(SqlConnection sc, string aN, string propertyCode)
        {
            // Confirms that aN belongs to propertyCode before any change; the automat is not
            // checked against a document here.
            if (Scalar(sc, "select link from automats where link = @automat and property = @property", P("@automat", aN), P("@property", propertyCode)) == null)
            {
                throw new ArgumentException(string.Format("Автомат {0} свойства {1} не найден", aN, propertyCode));
            }
        }

        private static object AutomatOf(SqlConnection sc, string link)
        {
            // New elements take their parent's automat, so a child never lands in a different
            // automat from its parent.
            object automat = Scalar(sc, "select automat from auto_items where link = @link", P("@link", link));
            if (automat == null)
            {
                throw new ArgumentException("Родительский элемент автомата не найден: " + link);
            }
            return automat;
        }

        private static string FunctionKind(string fT)
        {
            // Matching is case-sensitive, so "and" is rejected. Example: "OR" gives
            // AUTO_OPERATOR_OR.
            if (!new[] { "AND", "OR", "NOT" }.Contains(fT))
            {
                throw new ArgumentException("Неизвестная функция: " + fT);
            }
            return FunctionPrefix + fT;
        }

        private static string InsertItem(SqlConnection sc, object automat, object parent, string kind, int? num, object code, object field, object func, object value)
        {
            // scope_identity returns the identity created by this insert in the same batch; Str
            // turns it into plain invariant text such as "42".
            return Str(Scalar(sc, "insert into auto_items (automat, parent, kind, num, code, field, func, value) " +
                "values (@automat, @parent, @kind, @num, @code, @field, @func, @value); select scope_identity()",
                P("@automat", automat), P("@parent", parent), P("@kind", kind), P("@num", num), P("@code", code), P("@field", field), P("@func", func), P("@value", value)));
        }

        /// <summary>
        /// Заменить отмеченные элементы справочника условия; checks == null - оставить прежние
        /// </summary>
        private static void SaveChecks(SqlConnection sc, string item, string[] checks)
        {
            if (checks == null)
            {
                return;
            }
            // An empty array deletes every check and inserts none; a link repeated in the array is
            // inserted once for each occurrence.
            Exec(sc, "delete from auto_checks where item = @item", P("@item", item));
            foreach (string link in checks)
            {
                Exec(sc, "insert into auto_checks (item, link) values (@item, @link)", P("@item", item), P("@link", link));
            }
        }

        private static void CascadeDelete(SqlConnection sc, string link)
        {
            // The recursive CTE collects the element and all its descendants through parent. After
            // they are deleted, checks whose item no longer exists in any automat are removed too.
            Exec(sc, "with t (link) as (select link from auto_items where link = @link " +
                "union all select i.link from auto_items i join t on i.parent = t.link) " +
                "delete from auto_items where link in (select link from t); " +
                "delete from auto_checks where item not in (select link from auto_items)", P("@link", link));
        }

        /// <summary>
        /// Элементы автомата с наименованиями операций и полей; порядок - по номеру операции, затем по id
        /// </summary>
        private static DataTable Items(SqlConnection sc, string automat)
        {
            // The left joins keep elements without a matching list item or field, leaving their
            // names NULL. Ascending num puts NULL-numbered functions and conditions before
            // operations in SQL Server, then link orders ties. Branches keeps this order among
            // siblings.
            return Table(sc, "select i.link, i.parent, i.kind, i.num, i.code, i.field, i.func, i.value, r.name as op_name, " +
                "f.name as field_name, f.type as field_type, f.vals from auto_items i join automats a on a.link = i.automat " +
                "left join refer_items r on r.list = a.list and r.code = i.code " +
                "left join auto_fields f on f.automat = i.automat and f.code = i.field where i.automat = @automat order by i.num, i.link",
                P("@automat", automat));
        }

        /// <summary>
        /// Ветви дерева элементов в порядке обхода в глубину: родитель перед детьми; roots - id корневых операций (null - все)
        /// </summary>
        private static List<DataRow> Branches(DataTable items, ICollection<string> roots)
        {
            // Rows are grouped by parent as text; a NULL parent becomes "", so children[""] holds
            // the roots. A row whose parent links never lead to a root is not returned.
            ILookup<string, DataRow> children = items.Rows.Cast<DataRow>().ToLookup(r => Str(r["parent"]));
            List<DataRow> result = new List<DataRow>();
            // roots is compared with links as strings, so the given ids must match the invariant
            // text form.
            foreach (DataRow root in children[""].Where(r => roots == null || roots.Contains(Str(r["link"]))))
            {
                AddBranch(root, children, result);
            }
            return result;
        }

        private static void AddBranch(DataRow row, ILookup<string, DataRow> children, List<DataRow> result)
        {
            // Pre-order: a row is added before its children, which ImportOperations relies on to
            // insert parents first.
            result.Add(row);
            foreach (DataRow child in children[Str(row["link"])])
            {
                AddBranch(child, children, result);
            }
        }

        /// <summary>
        /// Строка дерева: текст операции "номер - код наименование", функции "И"/"ИЛИ"/"НЕ",
        /// условия "поле функция значение" (значение из списка - по его номеру)
        /// </summary>
        private static string[] TreeRow(DataRow r)
        {
            string kind = Str(r["kind"]);
            string text;
            if (Operation.Equals(kind))
            {
                // Example: operation number 3 with code X and list name Y reads "3 - X Y".
                text = string.Format("{0} - {1} {2}", Str(r["num"]), Str(r["code"]), Str(r["op_name"]));
            }
            else if (Condition.Equals(kind))
            {
                string value = Str(r["value"]);
                int index;
                string[] values = Str(r["vals"]).Split(',');
                // A list-of-values field stores a 1-based position. With vals "A,B,C", value "2"
                // shows "B"; an out-of-range or non-numeric value is shown as stored.
                if ("Список значений".Equals(Str(r["field_type"])) && int.TryParse(value, out index) && index > 0 && index <= values.Length)
                {
                    value = values[index - 1];
                }
                text = string.Join(" ", Str(r["field_name"]), Str(r["func"]), value);
            }
            else
            {
                // Any kind other than AND and OR is shown as "НЕ".
                text = kind == FunctionPrefix + "AND" ? "И" : kind == FunctionPrefix + "OR" ? "ИЛИ" : "НЕ";
            }
            // Roots carry a null parent, and the last cell is always empty.
            return new[] { Str(r["link"]), text, kind, r["parent"] is DBNull ? null : Str(r["parent"]), Str(r["field_type"]), Str(r["vals"]), "" };
        }
        #endregion
    }
}
