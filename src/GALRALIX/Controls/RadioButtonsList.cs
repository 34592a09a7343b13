using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace GALRALIX.Controls
{
    /// <summary>
    /// Группа независимых кнопок выбора, размещенных внутри панели Panel.
    /// Поддерживает возможность AutoScroll.
    /// </summary>
    public partial class RadioButtonsList : UserControl
    {
        /// <summary>
        /// Делегат для события выбора одной из кнопок
        /// </summary>
        public delegate void RadioButtonCheckedEventHandler();

        /// <summary>
        /// Событие выбора одной из кнопок.
        /// Реально выбирается только одна кнопка.
        /// </summary>
        public event RadioButtonCheckedEventHandler OnRadioButtonChecked;

        /// <summary>
        /// Надписи на кнопках ввыбора (параметры Text)
        /// </summary>
        private List<String> captions = new List<String>();

        /// <summary>
        /// Количество колонок
        /// </summary>
        private Int32 columnCount = 1;

        /// <summary>
        /// Признак сортировки элементов списка
        /// </summary>
        private Boolean sorted = false;

        /// <summary>
        /// Выбранная кнопка
        /// </summary>
        private RadioButton checkedButton;

        /// <summary>
        /// Размер кнопок выбора по умолчанию
        /// </summary>
        private Size radioButtonDefaultSize = new Size(235, 20);

        /// <summary>
        /// Шрифт кнопки выбора по умолчанию
        /// </summary>
        private Font radioButtonDefaultFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);

        /// <summary>
        /// Шрифт кнопки выбора при запросе делать текст жирным при ее выборе
        /// </summary>
        private Font radioButtonBoldFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);

        /// <summary>
        /// Признак запроса на делание текста жирным при выборе кнопки
        /// </summary>
        private Boolean boldOnCheck = false;

        /// <summary>
        /// Конструктор группы независимых кнопок
        /// </summary>
        public RadioButtonsList()
        {
            InitializeComponent();
        } // RadioButtonsList()

        /// <summary>
        /// Создание кнопок выбора. Сначала заполняется левая колонка, потом правая.
        /// </summary>
        private void CreatingRadioButtons()
        {
            Int32 columnNumber = 0; // текущий номер колонки
            Int32 stringNumber = 0; // текущий номер строки

            Int32 currentCount = 0; // текущее количесто элементов в колонке

            // максимальное количеств элементов в колонке - сначала посчитаем,
            // графическое заполнение будет последующим.
            Int32 maxCount = captions.Count / columnCount;
            // Rows per column, counted before any layout: captions divided by columns, plus one
            // extra row when any caption is left over. For example, 7 captions in 2
            // columns give 7 / 2 = 3 with remainder 1, so 4 rows.
            if (captions.Count % columnCount != 0)
            {
                maxCount++;
            }

            RadioButton radioButton;
            foreach (String text in captions)
            {
                radioButton = new RadioButton();
                radioButton.Text = text;
                radioButton.Margin = new Padding(0);
                radioButton.Size = radioButtonDefaultSize;
                radioButton.Font = radioButtonDefaultFont;
                radioButton.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
                radioButton.PreviewKeyDown += new PreviewKeyDownEventHandler(radioButton_PreviewKeyDown);

                if (currentCount < maxCount)
                {
                    // Buttons are placed on a grid of the default size, offset 3 pixels from the
                    // left edge. With 235x20 buttons, column 2 and row 1 land at x = 3 + 2 * 235 =
                    // 473 and y = 1 * 20 = 20.
                    radioButton.Location = new Point(3 + columnNumber * radioButton.Size.Width, stringNumber * radioButton.Size.Height);
                    ++stringNumber;
                    ++currentCount;
                }
                else
                {
                    columnNumber++;
                    stringNumber = 0;
                    radioButton.Location = new Point(3 + columnNumber * radioButton.Size.Width, stringNumber * radioButton.Size.Height);
                    ++stringNumber;
                    currentCount = 1;
                }

                radioButton.Parent = panelMain;
                panelMain.Controls.Add(radioButton);
            }
        } // CreatingRadioButtons()

        /// <summary>
        /// Обработка события CheckedChanged для кнопки выбора - выбор какой-либо кнопки
        /// вызывает автоматом для других кнопок генерацию этого события с параметром false,
        /// поэтому реально выбранную кнопку можно найти только по ее Checked = true.
        /// </summary>
        /// <param name="sender">Источник события - выбранная кнопка</param>
        /// <param name="e">Параметры источника</param>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // This handler runs for every button whose state changes, including the one being
            // cleared. Subscribers are therefore called for both changes, and Checked must be read
            // to tell them apart.
            checkedButton = sender as RadioButton;

            // вызов делегата события выбора кнопки
            if (OnRadioButtonChecked != null)
            {
                OnRadioButtonChecked();
            } // if

            // Both branches are needed: the button that loses the check goes back to the default
            // font, so only one caption stays bold.
            if (boldOnCheck)
            {
                if (checkedButton.Checked)
                {
                    checkedButton.Font = radioButtonBoldFont;
                }
                else
                {
                    checkedButton.Font = radioButtonDefaultFont;
                } // if
            } // if (boldOnCheck)
        } // radioButton_CheckedChanged(Object sender, EventArgs e)

        /// <summary>
        /// Обработка нажатия клавиши при выборе кнопки - если это буква, то выберем первую
        /// кнопку, название которой с этой буквы начинается.
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Параметры источника</param>
        private void radioButton_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // For letter keys the key code is the uppercase Latin letter whatever the keyboard
            // layout, so the lookup that follows ignores case.
            if (Char.IsLetter((Char)e.KeyValue))
            {
                CheckByFirstLetter(((Char)e.KeyValue).ToString());
            } // if
        } // radioButton_PreviewKeyDown(Object sender, PreviewKeyDownEventArgs e)

        /// <summary>
        /// Переформировать группу кнопок выбора
        /// </summary>
        public void RefreshList()
        {
            // Sorting happens only here, so setting Sorted does nothing until the next refresh,
            // and the caption list itself is reordered.
            if (sorted)
            {
                captions.Sort(new StringsComparer());
            } // if (sorted)

            // Every button is rebuilt from the captions and the current size, font and column
            // settings. Changes to any of these show only after this call.
            panelMain.Controls.Clear();
            checkedButton = null;
            CreatingRadioButtons();
        } // RefreshList()

        /// <summary>
        /// Выбрать первую кнопку, название которой начинается на заданную букву.
        /// </summary>
        /// <param name="value">Буква</param>
        public void CheckByFirstLetter(String value)
        {
            foreach (String str in captions)
            {
                // Always picks the first matching caption in list order, which is the sorted order
                // after a sorted refresh. Pressing the same letter again does not move on to the
                // next match. An empty string matches the first caption.
                if (str.StartsWith(value, true, CultureInfo.CurrentCulture))
                {
                    foreach (Control control in panelMain.Controls)
                    {
                        // Buttons are found by their text, so with duplicate captions the first
                        // such button in the panel wins.
                        if (control.Text.Equals(str))
                        {
                            ((RadioButton)control).Checked = true;
                            ((RadioButton)control).Focus();
                            return;
                        } // if
                    } // foreach control
                } // if
            } // foreach str
        } // CheckByFirstLetter(String value)

        /// <summary>
        /// Удалить все элементы списка
        /// </summary>
        public void Clear()
        {
            panelMain.Controls.Clear();
            checkedButton = null;
            captions.Clear();
        } // Clear()

        // Список элементов выбора - надписи на кнопках
        public List<String> Captions
        {
            get
            {
                // This is the live list: adding or removing captions changes nothing on screen
                // until RefreshList is called.
                return captions;
            } // get
        } // Captions

        // Количество колонок на группе выбора
        public Int32 ColumnCount
        {
            get
            {
                return columnCount;
            } // get
            set
            {
                // Must be at least 1; zero makes RefreshList divide by zero. It takes effect only
                // at the next refresh.
                columnCount = value;
            } // set
        } // ColumnCount

        // Количество элементов выбора
        public Int32 ItemsCount
        {
            get
            {
                return captions.Count;
            } // get
        } // ItemsCount

        // Задание сортировки элементов
        public Boolean Sorted
        {
            get
            {
                return sorted;
            } // get
            set
            {
                sorted = value;
            } // set
        } // Sorted

        // Текст выбранной кнопки
        public String CheckedText
        {
            get
            {
                if (checkedButton != null)
                {
                    return checkedButton.Text;
                }
                else
                {
                    return null;
                }
            } // get
            set
            {
                // A null value throws here. An empty string, or text that matches no button,
                // leaves the selection unchanged.
                if (value.Length > 0)
                {
                    foreach (Control control in panelMain.Controls)
                    {
                        if (control.Text.Equals(value))
                        {
                            ((RadioButton)control).Checked = true;
                            ((RadioButton)control).Focus();
                            break;
                        } // if
                    } // foreach control
                } // if (value.Length > 0)
            } // set
        } // CheckedText

        // Номер выбранной кнопки
        public Int32 CheckedIndex
        {
            get
            {
                if (checkedButton != null)
                {
                    // Index of the first caption equal to the checked button's text, in the
                    // current caption list.
                    return captions.IndexOf(checkedButton.Text);
                }
                else
                {
                    return -1;
                }
            } // get
            set
            {
                // Out-of-range values are ignored, and the selection stays as it was.
                if (value >= 0 && value < captions.Count)
                {
                    foreach (Control control in panelMain.Controls)
                    {
                        if (control.Text.Equals(captions[value]))
                        {
                            ((RadioButton)control).Checked = true;
                            ((RadioButton)control).Focus();
                            break;
                        } // if
                    } // foreach control
                } // if
            } // set
        } // CheckedIndex

        // Признак присутствия полос прокрутки (автоматически определяется контролом
        // в соответствии с размерами группы кнопок выбора и ее внутреннего содержимого)
        public bool AutoScrollList
        {
            get
            {
                return panelMain.AutoScroll;
            } // get
            set
            {
                panelMain.AutoScroll = value;
            } // set
        } // AutoScrollList

        // Запрос жирного начертания шрифта для выбранной кнопки.
        public Boolean BoldOnCheck
        {
            get
            {
                return boldOnCheck;
            } // get
            set
            {
                boldOnCheck = value;
            } // set
        } // BoldOnCheck

        // Размер кнопок группы при их создании
        public Size RadioButtonDefaultSize
        {
            get
            {
                return radioButtonDefaultSize;
            } // get
            set
            {
                // Applies only to buttons created by the next RefreshList; existing buttons keep
                // their size.
                radioButtonDefaultSize = value;
            } // set
        } // RadioButtonDefaultSize

        // Шрифт кнопки группы при ее создании
        public Font RadioButtonDefaultFont
        {
            get
            {
                return radioButtonDefaultFont;
            } // get
            set
            {
                radioButtonDefaultFont = value;
            } // set
        } // RadioButtonDefaultFont

        // Шрифт при жирном начертании при выборе кнопки
        public Font RadioButtonBoldFont
        {
            get
            {
                return radioButtonBoldFont;
            } // get
            set
            {
                radioButtonBoldFont = value;
            } // set
        } // RadioButtonBoldFont
    } // RadioButtonsList
} // DS.Controls
