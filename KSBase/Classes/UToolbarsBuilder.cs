/*
 * Builds the tools, toolbars and option sets of an Infragistics UltraToolbarsManager, either from
 * explicit arguments or from DataRow values, and attaches tools to toolbars, popup menus and
 * option sets by key. CreateToolBase makes tools and CreateToolbarObject makes toolbars, but
 * neither registers its result. The caller must add them to the manager first, because
 * FillToolbar, FillPopup and AddOptionGroup look tools up only by key. BuildAllOld runs this whole
 * sequence over one DataTable in three passes. Bad input is mostly logged and answered with null,
 * -1 or a skipped item, while AddOptionGroup and BuildAllOld throw when the manager is null.
 */
using System;
using System.Data;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Drawing;

namespace VALSANO.Web.SmartBudget.Classes
{
    public static class UToolbarsBuilder
    {
        /// <summary>
        /// Value in the OBJ_CODE column that marks the main menu row. It also becomes the key of
        /// the main-menu toolbar and is the parent code of its top-level items.
        /// </summary>
        private const string MAIN_MENU_CODE = "MAIN_MENU";
        /// <summary>
        /// Name of the DataTable column that holds each menu item's code, which becomes the tool or
        /// toolbar key.
        /// </summary>
        private const string OBJ_CODE = "OBJ_CODE";

        /// <summary>
        /// Returns a new, unregistered tool of the requested kind with key and caption trimmed, or
        /// null when either string is empty or the kind has no case below. The kind decides the
        /// tool class, the display style and the merge type; the image, caption and merge settings
        /// after the switch apply to every kind. Example: (Button, " Save ", " Save ", img) gives a
        /// ButtonTool keyed "Save" that shows image and text.
        /// </summary>
        public static ToolBase CreateToolBase(UToolsType type, string key, string caption, Bitmap image)
        {
            if (Misc.IsStringEmpty(key) || Misc.IsStringEmpty(caption))
            {
                ClientLogger.Error("Параметр Key метода UCreateToolBase задан неверно");
                return null;
            }
            ToolBase tb;
            switch (type)
            {
                case UToolsType.StateButton:
                    tb = new StateButtonTool(key.Trim());
                    tb.SharedProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
                    tb.SharedProps.MergeType = MenuMergeType.Add;
                    (tb as StateButtonTool).MenuDisplayStyle = StateButtonMenuDisplayStyle.DisplayToolImage;
                    break;
                // Lists the open MDI child windows and marks the active one with a check. It shows
                // at most five of them and puts the rest behind a "..." entry.
                case UToolsType.MDIWindowList:
                    var mdiWinList = new MdiWindowListTool(key.Trim());
                    tb = mdiWinList;
                    tb.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
                    tb.SharedProps.MergeType = MenuMergeType.MergeOnce;
                    mdiWinList.DisplayCheckmark = true;
                    mdiWinList.MaxItemsToDisplay = 5;
                    mdiWinList.MoreItemsText = "...";
                    mdiWinList.MoreItemsText = "...";
                    break;
                case UToolsType.Button:
                    tb = new ButtonTool(key.Trim());
                    tb.SharedProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
                    tb.SharedProps.MergeType = MenuMergeType.Remove;
                    break;
                // MenuPopup and ToolbarPopup both create a PopupMenuTool. The menu form shows text
                // only with a standard arrow, while the toolbar form also shows the image and uses
                // a segmented arrow.
                case UToolsType.MenuPopup:
                    tb = new PopupMenuTool(key.Trim());
                    tb.SharedProps.DisplayStyle = ToolDisplayStyle.TextOnlyAlways;
                    tb.SharedProps.MergeType = MenuMergeType.Remove;
                    (tb as PopupMenuTool).DropDownArrowStyle = DropDownArrowStyle.Standard;
                    break;
                case UToolsType.ToolbarPopup:
                    tb = new PopupMenuTool(key.Trim());
                    tb.SharedProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
                    tb.SharedProps.MergeType = MenuMergeType.Remove;
                    (tb as PopupMenuTool).DropDownArrowStyle = DropDownArrowStyle.Segmented;
                    break;
                default:
                    return null;
            }
            // The same image is set for large and small icons on both toolbars and menus, so the
            // tool looks alike wherever it is placed; a null image sets none.
            tb.SharedProps.AppearancesLarge.AppearanceOnToolbar.Image = image;
            tb.SharedProps.AppearancesSmall.AppearanceOnToolbar.Image = image;
            tb.SharedProps.AppearancesLarge.AppearanceOnMenu.Image = image;
            tb.SharedProps.AppearancesSmall.AppearanceOnMenu.Image = image;
            tb.SharedProps.Caption = caption.Trim();
            // Allowing multiple instances lets one tool key be placed on several toolbars or
            // menus, as BuildAllOld and the Fill methods may do.
            tb.SharedProps.AllowMultipleInstances = true;
            tb.SharedProps.MergeOrder = 1;
            return tb;
        }

        public static ToolBase CreateToolBase(DataRow dr)
        {
            return null;
        }

        /// <summary>
        /// Adds the tools named in items, by key and in array order, to the popup menu registered
        /// under popupKey. Each item is tried on its own. A missing tool, or a popupKey that is not
        /// a PopupMenuTool, raises an exception that is logged before the next item is tried.
        /// </summary>
        public static void FillPopup(UltraToolbarsManager utm, string popupKey, string[] items)
        {
            if (utm == null || Misc.IsStringEmpty(popupKey) || items == null || items.Length == 0)
            {
                ClientLogger.Error("Неудалось заполнить popup, проверьте параметры");
                return;
            }
            foreach (var t in items)
            {
                try
                {
                    (utm.Tools[popupKey.Trim()] as PopupMenuTool).Tools.AddTool(t.Trim());
                }
                catch
                {
                    ClientLogger.Error(String.Format("Не удалось добавить элемент {0} в меню.", t));
                }
            }
        }

        /// <summary>
        /// Adds the tools named in items, by key and in array order, to the toolbar registered
        /// under the given key. An item that fails, for example because no tool with that key is
        /// registered, is logged with its exception and the loop goes on to the next one.
        /// </summary>
        public static void FillToolbar(UltraToolbarsManager utm, string toolbar, string[] items)
        {
            if (Misc.IsStringEmpty(toolbar) || items == null || items.Length == 0)
            {
                ClientLogger.Error("Неудалось заполнить toolbar, проверте параметры");
                return;
            }
            foreach (var t in items)
            {
                try
                {
                    utm.Toolbars[toolbar.Trim()].Tools.AddTool(t.Trim());
                }
                catch (Exception ex)
                {                    
                    ClientLogger.Error(String.Format("Неудалось добавить элемент {0}", t), ex);
                }
            }
        }

        /// <summary>
        /// Creates a docked, visible toolbar keyed and captioned by the trimmed arguments, but does
        /// not add it to the manager, which is read only for its null check. The main-menu form
        /// sits at row 0, column 0, fills the whole row and cannot float. Every other type sits at
        /// row 1, column 1, keeps its own width and may float. Neither form can be customized or
        /// hidden, and neither appears in the toolbar list.
        /// </summary>
        public static UltraToolbar CreateToolbarObject(UltraToolbarsManager utm, UToolbarType type, string key, string caption)
        {
            if (utm == null || Misc.IsStringEmpty(key) || Misc.IsStringEmpty(caption))
            {
                return null;
            }
            UltraToolbar toolbar = new UltraToolbar(key.Trim());
            switch (type)
            {
                case UToolbarType.MainMenu:
                    toolbar.IsMainMenuBar = true;
                    toolbar.DockedColumn = 0;
                    toolbar.DockedRow = 0;
                    toolbar.Visible = true;
                    toolbar.ShowInToolbarList = false;
                    toolbar.Settings.AllowCustomize = DefaultableBoolean.False;
                    toolbar.Settings.AllowFloating = DefaultableBoolean.False;
                    toolbar.Settings.AllowHiding = DefaultableBoolean.False;
                    toolbar.Settings.FillEntireRow = DefaultableBoolean.True;
                    break;
                default:
                    toolbar.IsMainMenuBar = false;
                    toolbar.DockedColumn = 1;
                    toolbar.DockedRow = 1;
                    toolbar.Visible = true;
                    toolbar.ShowInToolbarList = false;
                    toolbar.Settings.AllowCustomize = DefaultableBoolean.False;
                    toolbar.Settings.AllowFloating = DefaultableBoolean.True;
                    toolbar.Settings.AllowHiding = DefaultableBoolean.False;
                    toolbar.Settings.FillEntireRow = DefaultableBoolean.False;
                    break;
            }
            toolbar.Text = caption.Trim();
            return toolbar;
        }

        /// <summary>
        /// Reads the toolbar settings by position from the first eleven columns: key, title,
        /// main-menu flag, docked column, docked row, and then the floating, hiding, customize,
        /// fill-row, in-list and visible flags. Each flag column holds an integer, and any value
        /// above zero means true.
        /// </summary>
        public static UltraToolbar CreateToolbarObject(UltraToolbarsManager utm, DataRow dr)
        {
            if (utm == null || dr == null)
            {
                return null;
            }
            bool mainbar;
            int col, row;
            bool float_, hiding, customize, fillEntire, visible, inList;
            string key;
            string title;
            try
            {
                // Each cast needs a boxed string or Int32 exactly, so a DBNull, a long, a decimal
                // or a missing column throws here, and the row is logged and rejected. Example:
                // ("Tools", "Tools bar", 0, 1, 2, 1, 0, 0, 0, 1, 1) gives a floating, visible,
                // listed toolbar at column 1, row 2 that cannot be hidden, customized or
                // stretched.
                key = (string)dr[0];
                title = (string)dr[1];
                mainbar = (int)dr[2] > 0;
                col = (int)dr[3];
                row = (int)dr[4];
                float_ = (int)dr[5] > 0;
                hiding = (int)dr[6] > 0;
                customize = (int)dr[7] > 0;
                fillEntire = (int)dr[8] > 0;
                inList = (int)dr[9] > 0;
                visible = (int)dr[10] > 0;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Не удалось распознать параметры заданные в строке DataRow. {0}", ex.Message));
                return null;
            }
            // Only an ArgumentException raised while building the toolbar is caught and logged;
            // any other exception reaches the caller.
            try
            {
                UltraToolbar toolbar = new UltraToolbar(key.Trim());
                toolbar.IsMainMenuBar = mainbar;
                toolbar.DockedColumn = col;
                toolbar.DockedRow = row;
                toolbar.Visible = visible;
                toolbar.ShowInToolbarList = inList;
                toolbar.Settings.AllowCustomize = customize ? DefaultableBoolean.True : DefaultableBoolean.False;
                toolbar.Settings.AllowFloating = float_ ? DefaultableBoolean.True : DefaultableBoolean.False;
                toolbar.Settings.AllowHiding = hiding ? DefaultableBoolean.True : DefaultableBoolean.False;
                toolbar.Settings.FillEntireRow = fillEntire ? DefaultableBoolean.True : DefaultableBoolean.False;
                toolbar.Text = title.Trim();
                return toolbar;
            }
            catch (ArgumentException ex)
            {
                ClientLogger.Error(string.Format("Некорректный параметр KEY при создании UltraToolBar. {0}", ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Creates an option set named by the trimmed group and adds the tools named in items to it
        /// by key. It returns the new set's index in utm.OptionSets, or -1 when the arguments are
        /// empty or the set cannot be created. allowAllUp goes straight to the set and decides
        /// whether all its buttons may be up at once. A tool that cannot be added is logged and
        /// skipped, so the set may hold fewer tools than items lists.
        /// </summary>
        public static int AddOptionGroup(UltraToolbarsManager utm, string group, bool allowAllUp, string[] items)
        {
            if (utm == null)
            {
                throw new ArgumentException("Не инициализирован тулбар.", "utm");
            }
            if (group == null || string.IsNullOrEmpty(group.Trim()) || items == null || items.Length == 0)
            {
                ClientLogger.Error("Параметры для создания опциональной группы некорректны");
                return -1;
            }
            int index;
            try
            {
                index = utm.OptionSets.Add(allowAllUp, group.Trim());
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Неудалось создать опциональную группу {0}", ex.Message));
                return -1;
            }
            foreach (var t in items)
            {
                try
                {
                    utm.OptionSets[index].Tools.AddTool(t.Trim());
                }
                catch
                {
                    ClientLogger.Error(String.Format("Неудалось добавить элемент {0} в функциональную группу", t));
                }
            }
            return index;
        }
		/// <summary>
		/// Turns one menu row into an unregistered tool with no image: the OBJ_CODE value becomes
		/// the key and the title column the caption. Example: "MENU_BAR_FILE" yields a ButtonTool
		/// keyed "MENU_BAR_FILE", and "MENU_POP_EDIT" yields a text-only PopupMenuTool.
		/// </summary>
		private static ToolBase CreateToolBaseOld(DataRow dr)
		{
			if (dr == null)
			{
				ClientLogger.Error("Строка для создания UCreateToolBase IS NULL");
				return null;
			}
			string menuType, title;
			try
			{
				menuType = dr[OBJ_CODE].ToString();
				title = dr["title"].ToString();
			}
			catch (Exception ex)
			{
				ClientLogger.Error(string.Format("Не удалось распознать элемент меню! MESSAGE: {0}", ex.Message));
				return null;
			}
			// Only the first 8 characters of OBJ_CODE decide the item type. A code shorter than 8
			// characters matches no type and is logged below.
			switch (menuType.Length > 8 ? menuType.Substring(0, 8) : menuType)
			{
				case "MENU_BAR":
					//если у панели "кнопочный" тип - организуем как кнопку
					return CreateToolBase(UToolsType.Button, menuType, title, null);

				case "MENU_POP":
					return CreateToolBase(UToolsType.MenuPopup, menuType, title, null);

				// A code starting with MENU_SER yields null without a log entry, so BuildAllOld
				// registers nothing for it, and any later attempt to attach its key is logged as
				// failed.
				case "MENU_SER":
					return null;
			}
			// Any other prefix falls through to here and is logged with the full code.
			ClientLogger.Error(string.Format("Тип элемента меню {0} не опознан!", dr[OBJ_CODE]));
			return null;
		}

		/// <summary>
		/// Turns the main menu row into the main-menu toolbar keyed by its OBJ_CODE. An empty title
		/// column falls back to the default caption assigned below, and a missing column is logged
		/// and gives null.
		/// </summary>
		private static UltraToolbar CreateToolbarObjectOld(UltraToolbarsManager utm, DataRow dr)
		{
			if (dr == null)
			{
				ClientLogger.Error("Строка для создания UCreateToolbar IS NULL");
				return null;
			}
			string toolbarType;
			string title = "Главное меню";
			try
			{
				toolbarType = dr[OBJ_CODE].ToString();
				title = dr["title"].ToString().Length > 0 ? dr["title"].ToString() : title;
			}
			catch (Exception ex)
			{
				ClientLogger.Error(string.Format("Не удалось распознать панель меню! MESSAGE: {0}", ex.Message));
				return null;
			}
			return CreateToolbarObject(utm, UToolbarType.MainMenu, toolbarType, title);
		}

		/// <summary>
		/// Builds the whole menu from one DataTable whose rows carry OBJ_CODE, title,
		/// OBJ_PARENT_CODE and link_self columns. The passes must run in this order: the main-menu
		/// toolbar and every tool have to be registered before any key is attached, since
		/// FillToolbar and FillPopup resolve both the target and the items by key.
		/// </summary>
		public static void BuildAllOld(UltraToolbarsManager utm, DataTable dt)
		{
			if (utm == null)
			{
				throw new ArgumentException("Не инициализирован тулбар.", "utm");
			}
			if (dt == null)
			{
				ClientLogger.Error("Строка для создания меню IS NULL");
				return;
			}
			// Only the first row Select returns with OBJ_CODE equal to MAIN_MENU becomes the
			// toolbar. With no such row, drs[0] throws IndexOutOfRangeException to the caller.
			DataRow[] drs = dt.Select(OBJ_CODE + " = '" + MAIN_MENU_CODE + "'");
			utm.Toolbars.Add(CreateToolbarObjectOld(utm, drs[0]));

			// 1) создаем все пункты меню и сразу добавляем их к коллекции меню
			drs = dt.Select("link_self" + " is not NULL");
			// Only rows with a link_self value become tools, and a row whose tool creation returns
			// null adds nothing.
			foreach (DataRow dr in drs)
			{
				ToolBase tool = CreateToolBaseOld(dr);
				if (tool != null)
				{
					utm.Tools.Add(CreateToolBaseOld(dr));
				}
			}

			// 2) добавляем кнопки на тулбар главного меню
			drs = dt.Select("OBJ_PARENT_CODE" + " = '" + MAIN_MENU_CODE + "'");
			// Every row whose parent is MAIN_MENU is attached to the main-menu toolbar one key at
			// a time, in the order Select returns them, so each failure is logged separately.
			foreach (DataRow dr in drs)
			{
				FillToolbar(utm, MAIN_MENU_CODE, new[] { dr[OBJ_CODE].ToString() });
			}
			// 3) привязываем остальные пункты как выпадающие меню к родительским попапам
			drs = dt.Select("link_self" + " is not NULL and not OBJ_PARENT_CODE" + " = '" + MAIN_MENU_CODE + "'");
			// Each remaining linked item is attached to the popup keyed by its parent code. That
			// parent must itself be a MENU_POP row registered in the first pass; otherwise
			// FillPopup logs the item as not added.
			foreach (DataRow dr in drs)
			{
				FillPopup(utm, dr["OBJ_PARENT_CODE"].ToString(), new[] { dr[OBJ_CODE].ToString() });
			}
		}
    } 
}
