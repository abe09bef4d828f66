namespace VALSANO.Web.SmartBudget.Settings
{
    using Infragistics.Win;
    using Infragistics.Win.Misc;
    using Infragistics.Win.UltraWinStatusBar;
    using Infragistics.Win.UltraWinToolbars;
    using Infragistics.Win.UltraWinTree;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class FormDocumentSettingsOper : VALSANO.Web.SmartBudget.Classes.BoundsStorableForm
    {

        private IContainer components = null;
        private UltraToolbarsManager toolbarsManager;
        private UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom;
        private ImageList imageList;
        private UltraButton searchUpButton;
        private UltraButton searchDownButton;
        private TextBox searchValue;
        private UltraGroupBox ultraGroupBox1;
        private UltraTree operTree;
        private Label label2;
        private UltraButton dictButton;
        private Label valueLabel;
        private Label label3;
        private Label fieldLabel;
        private ComboBox valueBox;
        private ComboBox functionBox;
        private ComboBox fieldBox;
        private UltraButton generateButton;
        private UltraButton execButton;
        private UltraButton saveButton;
        private UltraButton quitButton;
        private BackgroundWorker bwGetOperData;
        private SaveFileDialog saveFileDialog;
        private OpenFileDialog openFileDialog;
        private BackgroundWorker bwLongOperationDo;
        private UltraStatusBar statusBar;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar MainToolbar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("MainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool newOperTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("newOperTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool delOperTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("delOperTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool addCondTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("addCondTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool editCondTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("editCondTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool delCondTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("delCondTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool cutTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("cutTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool copyTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("copyTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool pasteTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("pasteTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exportTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exportTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool importTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("importTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool saveTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool printTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("printTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool checkTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("checkTool");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool refreshTool = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("refreshTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool downTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("downTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool upTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("upTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool exitTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool newOperTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("newOperTool");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool delOperTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("delOperTool");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool addCondTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("addCondTool");
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool editCondTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("editCondTool");
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool delCondTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("delCondTool");
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool cutTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("cutTool");
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool copyTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("copyTool");
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool pasteTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("pasteTool");
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool exportTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exportTool");
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool importTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("importTool");
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool saveTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("saveTool");
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool printTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("printTool");
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool checkTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("checkTool");
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool downTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("downTool");
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool upTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("upTool");
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool exitTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("exitTool");
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.PopupMenuTool refreshTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("refreshTool");
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool collapseAllTool = new Infragistics.Win.UltraWinToolbars.ButtonTool("collapseAllTool");
            Infragistics.Win.UltraWinToolbars.ButtonTool collapseAllTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("collapseAllTool");
            Infragistics.Win.UltraWinTree.Override operTree_Override = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDocumentSettingsOper));
            this.toolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.searchValue = new System.Windows.Forms.TextBox();
            this.searchDownButton = new Infragistics.Win.Misc.UltraButton();
            this.searchUpButton = new Infragistics.Win.Misc.UltraButton();
            this.operTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.dictButton = new Infragistics.Win.Misc.UltraButton();
            this.valueLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.fieldLabel = new System.Windows.Forms.Label();
            this.valueBox = new System.Windows.Forms.ComboBox();
            this.functionBox = new System.Windows.Forms.ComboBox();
            this.fieldBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.quitButton = new Infragistics.Win.Misc.UltraButton();
            this.saveButton = new Infragistics.Win.Misc.UltraButton();
            this.execButton = new Infragistics.Win.Misc.UltraButton();
            this.generateButton = new Infragistics.Win.Misc.UltraButton();
            this.bwGetOperData = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.bwLongOperationDo = new System.ComponentModel.BackgroundWorker();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.operTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.ultraGroupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbarsManager
            // 
            this.toolbarsManager.DesignerFlags = 1;
            this.toolbarsManager.DockWithinContainer = this;
            this.toolbarsManager.DockWithinContainerBaseType = typeof(VALSANO.Web.SmartBudget.Classes.BoundsStorableForm);
            this.toolbarsManager.ImageListSmall = this.imageList;
            this.toolbarsManager.LockToolbars = true;
            this.toolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.toolbarsManager.ShowFullMenusDelay = 500;
            this.toolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.WindowsXP;
            MainToolbar.DockedColumn = 0;
            MainToolbar.DockedRow = 0;
            addCondTool.InstanceProps.IsFirstInGroup = true;
            cutTool.InstanceProps.IsFirstInGroup = true;
            exportTool.InstanceProps.IsFirstInGroup = true;
            saveTool.InstanceProps.IsFirstInGroup = true;
            refreshTool.InstanceProps.IsFirstInGroup = true;
            exitTool.InstanceProps.IsFirstInGroup = true;
            MainToolbar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            newOperTool,
            delOperTool,
            addCondTool,
            editCondTool,
            delCondTool,
            cutTool,
            copyTool,
            pasteTool,
            exportTool,
            importTool,
            saveTool,
            printTool,
            checkTool,
            refreshTool,
            downTool,
            upTool,
            exitTool});
            MainToolbar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            MainToolbar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            MainToolbar.Text = "MainToolbar";
            this.toolbarsManager.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            MainToolbar});
            appearance1.Image = "new.ico";
            newOperTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            newOperTool1.SharedPropsInternal.Caption = "Добавить объект";
            newOperTool1.SharedPropsInternal.ToolTipText = "Добавить операцию";
            appearance2.Image = "delete.ico";
            delOperTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
            delOperTool1.SharedPropsInternal.Caption = "Удалить объект";
            delOperTool1.SharedPropsInternal.ToolTipText = "Удалить операцию";
            appearance3.Image = "rel_add.ico";
            addCondTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
            addCondTool1.SharedPropsInternal.Caption = "Добавить элемент условия";
            addCondTool1.SharedPropsInternal.ToolTipText = "Добавить элементы условия";
            appearance4.Image = "dict_edit.ico";
            editCondTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance4;
            editCondTool1.SharedPropsInternal.Caption = "Изменить элемент условия";
            editCondTool1.SharedPropsInternal.ToolTipText = "Изменить элемент условия";
            appearance5.Image = "rel_del.ico";
            delCondTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance5;
            delCondTool1.SharedPropsInternal.Caption = "Удалить элемент условия";
            delCondTool1.SharedPropsInternal.ToolTipText = "Удалить элемент условия";
            appearance6.Image = "Cut.ico";
            cutTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance6;
            cutTool1.SharedPropsInternal.Caption = "Вырезать условие";
            cutTool1.SharedPropsInternal.ToolTipText = "Вырезать условие";
            appearance7.Image = "copy.ico";
            copyTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
            copyTool1.SharedPropsInternal.Caption = "Скопировать условие";
            copyTool1.SharedPropsInternal.ToolTipText = "Скопировать условие";
            appearance8.Image = "Paste.ico";
            pasteTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance8;
            pasteTool1.SharedPropsInternal.Caption = "Вставить условие";
            pasteTool1.SharedPropsInternal.ToolTipText = "Вставить условие";
            appearance9.Image = "export.ico";
            exportTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance9;
            exportTool1.SharedPropsInternal.Caption = "Экспорт";
            exportTool1.SharedPropsInternal.ToolTipText = "Экспорт";
            appearance10.Image = "import.ico";
            importTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance10;
            importTool1.SharedPropsInternal.Caption = "Импорт";
            importTool1.SharedPropsInternal.ToolTipText = "Импорт";
            appearance11.Image = "Save.ico";
            saveTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance11;
            saveTool1.SharedPropsInternal.Caption = "Сохранить";
            saveTool1.SharedPropsInternal.ToolTipText = "Сохранить";
            appearance12.Image = "Print.ico";
            printTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance12;
            printTool1.SharedPropsInternal.Caption = "Печать";
            printTool1.SharedPropsInternal.ToolTipText = "Печать";
            appearance13.Image = "control.ico";
            checkTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance13;
            checkTool1.SharedPropsInternal.Caption = "Контроль автомата";
            checkTool1.SharedPropsInternal.ToolTipText = "Контроль автомата";
            appearance14.Image = "Down.ico";
            downTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance14;
            downTool1.SharedPropsInternal.Caption = "Вниз";
            downTool1.SharedPropsInternal.ToolTipText = "Вниз";
            appearance15.Image = "Up.ico";
            upTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
            upTool1.SharedPropsInternal.Caption = "Вверх";
            upTool1.SharedPropsInternal.ToolTipText = "Вверх";
            appearance16.Image = "exit.ico";
            exitTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance16;
            exitTool1.SharedPropsInternal.Caption = "Выход";
            exitTool1.SharedPropsInternal.ToolTipText = "Выход";
            refreshTool1.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.Segmented;
            refreshTool1.InstanceProps.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageAndText;
            appearance17.Image = "refresh.ico";
            refreshTool1.SharedPropsInternal.AppearancesSmall.Appearance = appearance17;
            refreshTool1.SharedPropsInternal.Caption = "Обновить";
            refreshTool1.SharedPropsInternal.ToolTipText = "Обновить";
            refreshTool1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            collapseAllTool});
            collapseAllTool1.SharedPropsInternal.Caption = "Свернуть все";
            this.toolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            newOperTool1,
            delOperTool1,
            addCondTool1,
            editCondTool1,
            delCondTool1,
            cutTool1,
            copyTool1,
            pasteTool1,
            exportTool1,
            importTool1,
            saveTool1,
            printTool1,
            checkTool1,
            downTool1,
            upTool1,
            exitTool1,
            refreshTool1,
            collapseAllTool1});
            this.toolbarsManager.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager_ToolClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Paste.ico");
            this.imageList.Images.SetKeyName(1, "rel_add.ico");
            this.imageList.Images.SetKeyName(2, "rel_del.ico");
            this.imageList.Images.SetKeyName(3, "control.ico");
            this.imageList.Images.SetKeyName(4, "copy.ico");
            this.imageList.Images.SetKeyName(5, "Cut.ico");
            this.imageList.Images.SetKeyName(6, "delete.ico");
            this.imageList.Images.SetKeyName(7, "dict_edit.ico");
            this.imageList.Images.SetKeyName(8, "export.ico");
            this.imageList.Images.SetKeyName(9, "import.ico");
            this.imageList.Images.SetKeyName(10, "new.ico");
            this.imageList.Images.SetKeyName(11, "Save.ico");
            this.imageList.Images.SetKeyName(12, "Up.ico");
            this.imageList.Images.SetKeyName(13, "Down.ico");
            this.imageList.Images.SetKeyName(14, "exit.ico");
            this.imageList.Images.SetKeyName(15, "Print.ico");
            this.imageList.Images.SetKeyName(16, "refresh.ico");
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Left
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 28);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Left";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 319);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Right
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(564, 28);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Right";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 319);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Top
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Top";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(564, 28);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
            // 
            // _FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom
            // 
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 347);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.Name = "_FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom";
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(564, 0);
            this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
            // 
            // searchValue
            // 
            this.searchValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.searchValue.Location = new System.Drawing.Point(91, 32);
            this.searchValue.Name = "searchValue";
            this.searchValue.Size = new System.Drawing.Size(389, 20);
            this.searchValue.TabIndex = 5;
            // 
            // searchDownButton
            // 
            this.searchDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchDownButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.searchDownButton.Location = new System.Drawing.Point(486, 30);
            this.searchDownButton.Name = "searchDownButton";
            this.searchDownButton.Size = new System.Drawing.Size(28, 23);
            this.searchDownButton.TabIndex = 6;
            this.searchDownButton.Text = "\\/";
            this.searchDownButton.Click += new System.EventHandler(this.searchDownButton_Click);
            // 
            // searchUpButton
            // 
            this.searchUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchUpButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.searchUpButton.Location = new System.Drawing.Point(517, 30);
            this.searchUpButton.Name = "searchUpButton";
            this.searchUpButton.Size = new System.Drawing.Size(28, 23);
            this.searchUpButton.TabIndex = 7;
            this.searchUpButton.Text = "/\\";
            this.searchUpButton.Click += new System.EventHandler(this.searchUpButton_Click);
            // 
            // operTree
            // 
            this.operTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.operTree.HideSelection = false;
            this.operTree.Location = new System.Drawing.Point(5, 58);
            this.operTree.Name = "operTree";
            operTree_Override.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.CheckBox;
            this.operTree.Override = operTree_Override;
            this.operTree.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToFill;
            this.operTree.Size = new System.Drawing.Size(552, 186);
            this.operTree.TabIndex = 8;
            this.operTree.AfterSelect += new Infragistics.Win.UltraWinTree.AfterNodeSelectEventHandler(this.operTree_AfterSelect);
            this.operTree.Click += new System.EventHandler(this.operTree_Click);
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraGroupBox1.Controls.Add(this.dictButton);
            this.ultraGroupBox1.Controls.Add(this.valueLabel);
            this.ultraGroupBox1.Controls.Add(this.label3);
            this.ultraGroupBox1.Controls.Add(this.fieldLabel);
            this.ultraGroupBox1.Controls.Add(this.valueBox);
            this.ultraGroupBox1.Controls.Add(this.functionBox);
            this.ultraGroupBox1.Controls.Add(this.fieldBox);
            this.ultraGroupBox1.Location = new System.Drawing.Point(5, 250);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(552, 67);
            this.ultraGroupBox1.TabIndex = 9;
            // 
            // dictButton
            // 
            this.dictButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dictButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.dictButton.Location = new System.Drawing.Point(518, 29);
            this.dictButton.Name = "dictButton";
            this.dictButton.Size = new System.Drawing.Size(28, 23);
            this.dictButton.TabIndex = 14;
            this.dictButton.Text = "...";
            this.dictButton.Click += new System.EventHandler(this.dictButton_Click);
            // 
            // valueLabel
            // 
            this.valueLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.valueLabel.AutoSize = true;
            this.valueLabel.Location = new System.Drawing.Point(419, 11);
            this.valueLabel.Name = "valueLabel";
            this.valueLabel.Size = new System.Drawing.Size(55, 13);
            this.valueLabel.TabIndex = 3;
            this.valueLabel.Text = "Значение";
            this.valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(283, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Оператор";
            // 
            // fieldLabel
            // 
            this.fieldLabel.AutoSize = true;
            this.fieldLabel.Location = new System.Drawing.Point(83, 11);
            this.fieldLabel.Name = "fieldLabel";
            this.fieldLabel.Size = new System.Drawing.Size(119, 13);
            this.fieldLabel.TabIndex = 3;
            this.fieldLabel.Text = "Поле или переменная";
            this.fieldLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // valueBox
            // 
            this.valueBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.valueBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.valueBox.FormattingEnabled = true;
            this.valueBox.Location = new System.Drawing.Point(344, 31);
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(170, 21);
            this.valueBox.TabIndex = 2;
            this.valueBox.SelectedIndexChanged += new System.EventHandler(this.valueBox_SelectedValueChanged);
            this.valueBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.valueBox_KeyUp);
            // 
            // functionBox
            // 
            this.functionBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.functionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.functionBox.FormattingEnabled = true;
            this.functionBox.Location = new System.Drawing.Point(257, 31);
            this.functionBox.Name = "functionBox";
            this.functionBox.Size = new System.Drawing.Size(87, 21);
            this.functionBox.TabIndex = 1;
            this.functionBox.SelectedIndexChanged += new System.EventHandler(this.functionBox_SelectedIndexChanged);
            // 
            // fieldBox
            // 
            this.fieldBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.fieldBox.FormattingEnabled = true;
            this.fieldBox.Location = new System.Drawing.Point(7, 31);
            this.fieldBox.Name = "fieldBox";
            this.fieldBox.Size = new System.Drawing.Size(250, 21);
            this.fieldBox.TabIndex = 0;
            this.fieldBox.SelectedIndexChanged += new System.EventHandler(this.fieldBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Строка поиска";
            // 
            // quitButton
            // 
            this.quitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.quitButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.quitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.quitButton.Location = new System.Drawing.Point(482, 320);
            this.quitButton.Name = "quitButton";
            this.quitButton.Size = new System.Drawing.Size(75, 23);
            this.quitButton.TabIndex = 14;
            this.quitButton.Text = "В&ыход";
            this.quitButton.Click += new System.EventHandler(this.quitButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.saveButton.Location = new System.Drawing.Point(404, 320);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 15;
            this.saveButton.Text = "&Сохранить";
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // execButton
            // 
            this.execButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.execButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.execButton.Location = new System.Drawing.Point(326, 320);
            this.execButton.Name = "execButton";
            this.execButton.Size = new System.Drawing.Size(75, 23);
            this.execButton.TabIndex = 16;
            this.execButton.Text = "&Выполнить";
            this.execButton.Click += new System.EventHandler(this.execButton_Click);
            // 
            // generateButton
            // 
            this.generateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.generateButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPToolbarButton;
            this.generateButton.Location = new System.Drawing.Point(248, 320);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(75, 23);
            this.generateButton.TabIndex = 17;
            this.generateButton.Text = "Ген. SQL";
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // bwGetOperData
            // 
            this.bwGetOperData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGetOperData_DoWork);
            this.bwGetOperData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGetOperData_RunWorkerCompleted);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "sql";
            this.saveFileDialog.FileName = "Automat_Export";
            this.saveFileDialog.Filter = "Файлы SQL(*.sql) | *.sql";
            this.saveFileDialog.Title = "Экспорт автомата";
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "sql";
            this.openFileDialog.FileName = "Automat_Export";
            this.openFileDialog.Filter = "Файлы SQL(*.sql) | *.sql";
            this.openFileDialog.Title = "Импорт автомата";
            // 
            // bwLongOperationDo
            // 
            this.bwLongOperationDo.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwLongOperationDo_DoWork);
            this.bwLongOperationDo.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwLongOperationDo_RunWorkerCompleted);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 347);
            this.statusBar.Name = "statusBar";
            statusPanel.Key = "status";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            statusPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            statusPanel1.Key = "progress";
            statusPanel1.ProgressBarInfo.Label = "Кэширование";
            statusPanel1.ProgressBarInfo.Maximum = 500;
            statusPanel1.ProgressBarInfo.Value = 50;
            statusPanel1.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            statusPanel1.Width = 300;
            statusPanel2.Key = "period";
            statusPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            statusPanel2.ToolTipText = "Расчетный период";
            statusPanel2.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusPanel,
            statusPanel1,
            statusPanel2});
            this.statusBar.Size = new System.Drawing.Size(564, 23);
            this.statusBar.TabIndex = 30;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;
            // 
            // FormDocumentSettingsOper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.quitButton;
            this.ClientSize = new System.Drawing.Size(564, 370);
            this.Controls.Add(this.generateButton);
            this.Controls.Add(this.execButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.quitButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ultraGroupBox1);
            this.Controls.Add(this.operTree);
            this.Controls.Add(this.searchUpButton);
            this.Controls.Add(this.searchDownButton);
            this.Controls.Add(this.searchValue);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormDocumentSettingsOper_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(570, 402);
            this.Name = "FormDocumentSettingsOper";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Автомат операций";
            this.Load += new System.EventHandler(this.FormDocumentSettingsOper_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDocumentSettingsOper_FormClosing);
            this.Resize += new System.EventHandler(this.FormDocumentSettingsOper_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.toolbarsManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.operTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ultraGroupBox1.ResumeLayout(false);
            this.ultraGroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
