/*
 * Keeps most-recent histories for combo boxes and stores them in a CaseInfoSettings section of
 * Common.Configuration. Dependent history is a SortedList keyed by the sub combo's Name; each
 * value is a SortedList from main-combo text to an IndexedValue holding the paired sub-combo text.
 * Independent history maps a combo's Name to an ArrayList of IndexedValue. Each index string is a
 * recency rank: a recorded entry gets the current maximum plus one, renumbering closes the gap it
 * left, and trimming drops the rank "0" entry once a list exceeds maxHistoryElements. Load methods
 * fill the lists, Fill methods show or update them, and Save methods store them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GALRALIX.WizardCaseInfo
{
    public class CaseInfoUtils
    {


        /// <summary>
        /// A list is trimmed only once it holds more than this, and each trim removes one entry.
        /// </summary>
        const int maxHistoryElements = 15;

        public CaseInfoUtils()
        {

        }

        //if we get here there must be a selected index i.e sub.count > 0
        public static void SetActiveComboBoxItem(ComboBox mainCB, ComboBox subCB, SortedList mainHistoryValues)
        {
            // Looks up the sub text stored for the selected main item and selects it. If that text
            // is not among subCB's items, IndexOf gives -1 and the selection is cleared. A main
            // key with no stored entry leaves iv null and throws.
            string mainKey = (string)mainCB.Items[mainCB.SelectedIndex];
            SortedList subValues = mainHistoryValues[subCB.Name] as SortedList;
            IndexedValue iv = subValues[mainKey] as IndexedValue;
            subCB.SelectedIndex = subCB.Items.IndexOf(iv.value);
        }

        static int GetMaxDependentIndex(SortedList subValues)
        {
            // Starting at 0 makes an empty list report 0, so the first rank appended after it is
            // 1.
            int max = 0;
            IDictionaryEnumerator iterator = subValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                IndexedValue iv = (IndexedValue)iterator.Value;
                int index = Convert.ToInt32(iv.index);
                if (index > max)
                    max = index;
            }
            return max;
        }

        /// <summary>
        /// Decrements every rank above Index to close the gap left when the entry at Index was
        /// re-ranked or removed. E.g. ranks 0,1,2,3 where the 1 became 4: afterwards 2→1, 3→2 and
        /// 4→3, giving 0,1,2,3 again.
        /// </summary>
        static void DependentRenumbering(SortedList subValues, int Index)
        {
            IDictionaryEnumerator iterator = subValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                IndexedValue iv = (IndexedValue)iterator.Value;
                int index = Convert.ToInt32(iv.index);
                if (index > Index)
                {
                    index--;
                    iv.index = index.ToString();
                }
            }
        }

        static void TrimDependentHistory(SortedList mainValues)
        {
            // Scans each dependent list in turn. The first list holding more than
            // maxHistoryElements loses its rank-0 entry and the method returns, so at most one
            // entry goes per call.
            IDictionaryEnumerator iterator = mainValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                CaseItem ci = new CaseItem();
                ci.Key = (string)iterator.Key;

                SortedList subValues = new SortedList();
                subValues = (SortedList)iterator.Value;
                IDictionaryEnumerator iterator2 = subValues.GetEnumerator();
                iterator2.Reset();
                if (subValues.Count > maxHistoryElements)
                {
                    while (iterator2.MoveNext())
                    {
                        IndexedValue iv = (IndexedValue)iterator2.Value;
                        int index = Convert.ToInt32(iv.index);
                        if (index == 0)
                        {
                            string subKey = (string)iterator2.Key;
                            subValues.Remove(subKey);
                            // Returning right after Remove means the enumerator is never advanced
                            // after the list changed, which a SortedList enumerator would reject.
                            return;
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Gets or creates the settings section, then builds one CaseItem for mainKey with a child
        /// per sub combo. Each child holds its main-text/IndexedValue pairs as Add records, and the
        /// result replaces whatever was stored under mainKey.
        /// </summary>
        public static void SaveDependentHistory(string mainKey, SortedList subValues)
        {
            CaseInfoSettings caseInfo1 =
                (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (caseInfo1 == null)
            {	// create a new section
                caseInfo1 = new CaseInfoSettings();
                Common.Configuration.AddSection(caseInfo1);
            }

            CaseItem ci = new CaseItem();
            ci.Key = mainKey;
            IDictionaryEnumerator iterator = subValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                SortedList indSub = new SortedList();
                indSub = (SortedList)iterator.Value;

                CaseItem subci = new CaseItem();
                subci.Key = (string)iterator.Key;

                IDictionaryEnumerator iterator2 = indSub.GetEnumerator();
                iterator2.Reset();
                while (iterator2.MoveNext())
                {

                    Add a = new Add();
                    a.key = (string)iterator2.Key;
                    a.indexedValue = (IndexedValue)iterator2.Value;
                    subci.Adds.Add(a);
                }
                ci.CaseItems.Add(subci);
            }
            caseInfo1[mainKey] = ci;
        }

        /// <summary>
        /// Merges stored dependent history into mainValues without overwriting: a sub combo already
        /// present keeps its list, and a repeated key within one stored list keeps its first value.
        /// With no section, an empty one is created and nothing is loaded.
        /// </summary>
        public static void LoadDependentHistory(string mainKey, SortedList mainValues)
        {
            CaseInfoSettings caseInfo1 =
                (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (caseInfo1 == null)
            {	// create a new section
                caseInfo1 = new CaseInfoSettings();
                Common.Configuration.AddSection(caseInfo1);
            }
            if (caseInfo1[mainKey] != null)
            {
                CaseItem ciNEW = caseInfo1[mainKey];
                for (int casecount = 0; casecount < ciNEW.CaseItems.Count; casecount++)
                {
                    CaseItem subci = new CaseItem();
                    subci = (CaseItem)ciNEW.CaseItems[casecount];
                    SortedList subValues = new SortedList();
                    for (int subcount = 0; subcount < subci.Adds.Count; subcount++)
                    {
                        Add add = new Add();
                        add = (Add)subci.Adds[subcount];
                        if (!subValues.ContainsKey(add.key))
                        {
                            subValues.Add(add.key, add.indexedValue);
                        }
                    }
                    if (!mainValues.ContainsKey(subci.Key))
                    {
                        mainValues.Add(subci.Key,subValues);
                    }
                }
            }
        }

        /// <summary>
        /// Only the list keyed by subCB.Name is used. Its keys fill mainCB and its distinct values
        /// fill subCB, both in SortedList key order rather than by rank.
        /// </summary>
        public static void FillDependentComboBox(ComboBox mainCB, ComboBox subCB, SortedList mainValues)
        {
            mainCB.Items.Clear();
            subCB.Items.Clear();
            IDictionaryEnumerator iterator = mainValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                SortedList subValues = new SortedList();
                subValues = (SortedList)iterator.Value;
                if (subCB.Name == (string)iterator.Key)
                {
                    IDictionaryEnumerator iterator2 = subValues.GetEnumerator();
                    iterator2.Reset();
                    while (iterator2.MoveNext())
                    {
                        if (!mainCB.Items.Contains((string)iterator2.Key))
                        {
                            mainCB.Items.Add((string)iterator2.Key);
                        }
                        IndexedValue iv = (IndexedValue)iterator2.Value;
                        if (!subCB.Items.Contains(iv.value))
                        {
                            subCB.Items.Add(iv.value);
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Records that the current main text is paired with the current sub text; empty main text
        /// is ignored.
        /// </summary>
        public static void FillDependentHistory(ComboBox mainCB, ComboBox subCB, SortedList mainHistoryValues)
        {
            if (mainCB.Text == "")
                return;


            int oldIndex = 0;
            // A known main text is re-ranked: its entry is replaced by one at rank max+1 with the
            // current sub text, then ranks above its old rank shift down. E.g. ranks 0,1,2 with
            // the 0 re-entered: it becomes 3, then 1→0, 2→1 and 3→2. mainCB's items come from this
            // list, so the list is expected to exist here.
            if (mainCB.Items.Contains(mainCB.Text))
            {
                string mainKey = mainCB.Text;

                SortedList subValues = mainHistoryValues[subCB.Name] as SortedList;
                if (subValues[mainKey] != null)
                {

                    IndexedValue newiv = new IndexedValue();

                    oldIndex = Convert.ToInt32(((IndexedValue)subValues[mainKey]).index);
                    newiv.index = Convert.ToString(GetMaxDependentIndex(subValues) + 1);
                    newiv.value = subCB.Text;
                    subValues[mainKey] = newiv;

                    TrimDependentHistory(mainHistoryValues);
                    DependentRenumbering(subValues, oldIndex);
                }
            }
            else
            {
                // A new main text is appended at rank max+1. E.g. with 15 entries ranked 0..14,
                // the new one gets 15 and the count reaches 16. When this is the only list over
                // the cap, its rank-0 entry is trimmed and renumbering above 0 restores 0..14.
                SortedList subValues = (SortedList)mainHistoryValues[subCB.Name];
                if (subValues != null)
                {
                    IndexedValue iv = new IndexedValue();

                    iv.index = Convert.ToString(GetMaxDependentIndex(subValues) + 1);
                    iv.value = subCB.Text;
                    subValues.Add(mainCB.Text, iv);
                    if (subValues.Count > maxHistoryElements)
                    {
                        TrimDependentHistory(mainHistoryValues);
                        DependentRenumbering(subValues, 0);
                    }

                }

                else
                {
                    // First entry for this sub combo: a new list is created with the pair at rank
                    // 0.
                    IndexedValue iv = new IndexedValue();
                    iv.index = "0";
                    iv.value = subCB.Text;

                    SortedList newsubValues = new SortedList();
                    newsubValues.Add(mainCB.Text, iv);
                    mainHistoryValues.Add(subCB.Name, newsubValues);
                }

            }

        }



        static int GetMaxIndependentIndex(ArrayList subValues)
        {
            // A missing list reports maximum 0, the same as an empty one.
            if (subValues != null)
            {
                int max = 0;
                for (int subcount = 0; subcount < subValues.Count; subcount++)
                {
                    int theIndex = Convert.ToInt32(((IndexedValue)subValues[subcount]).index);
                    if (theIndex > max)
                        max = theIndex;
                }
                return max;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Same gap-closing as DependentRenumbering, applied to an independent list.
        /// </summary>
        static void IndependentRenumbering(ArrayList subValues, int Index)
        {
            for (int subcount = 0; subcount < subValues.Count; subcount++)
            {
                IndexedValue subIV = (IndexedValue)subValues[subcount];
                int theIndex = Convert.ToInt32(subIV.index);
                if (theIndex > Index)
                {
                    theIndex--;
                    subIV.index = theIndex.ToString();
                }
            }
        }

        /// <summary>
        /// Compares the index string with "0" directly. Returning right after Remove stops the loop
        /// from walking a list whose positions have shifted.
        /// </summary>
        static void TrimIndependentHistory(ArrayList subValues)
        {
            if (subValues.Count > maxHistoryElements)
            {
                for (int subcount = 0; subcount < subValues.Count; subcount++)
                {
                    IndexedValue subIV = (IndexedValue)subValues[subcount];
                    if (subIV.index == "0")
                    {
                        subValues.Remove(subIV);
                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Every independent combo is stored under the one fixed key "IndependentComboBoxes", with
        /// one child CaseItem per combo Name holding its IndexedValues in list order.
        /// </summary>
        public static void SaveIndependentHistory(SortedList mainValues)
        {
            CaseInfoSettings caseInfo1 =
                (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (caseInfo1 == null)
            {	// create a new section
                caseInfo1 = new CaseInfoSettings();
                Common.Configuration.AddSection(caseInfo1);
            }

            string Key = "IndependentComboBoxes";
            CaseItem ci = new CaseItem();
            IDictionaryEnumerator iterator = mainValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                ArrayList subValues = new ArrayList();
                subValues = (ArrayList)iterator.Value;
                IndexedValue iv = null;
                CaseItem subci = new CaseItem();
                subci.Key = (string)iterator.Key;
                for (int subcount = 0; subcount < subValues.Count; subcount++)
                {
                    iv = (IndexedValue)subValues[subcount];
                    subci.IndexedValues.Add(iv);
                }
                ci.CaseItems.Add(subci);
            }
            caseInfo1[Key] = ci;
        }

        /// <summary>
        /// Reads back the "IndependentComboBoxes" entry; lists already in mainValues are kept, and
        /// a missing section is created empty.
        /// </summary>
        public static void LoadIndependentHistory(SortedList mainValues)
        {
            CaseInfoSettings caseInfo1 =
                (CaseInfoSettings)Common.Configuration.GetSection(typeof(CaseInfoSettings));
            if (caseInfo1 == null)
            {	// create a new section
                caseInfo1 = new CaseInfoSettings();
                Common.Configuration.AddSection(caseInfo1);
            }
            if (caseInfo1["IndependentComboBoxes"] != null)
            {
                CaseItem ciNEW = caseInfo1["IndependentComboBoxes"];
                for (int casecount = 0; casecount < ciNEW.CaseItems.Count; casecount++)
                {
                    CaseItem subci = new CaseItem();
                    subci = (CaseItem)ciNEW.CaseItems[casecount];
                    ArrayList subValues = new ArrayList();
                    for (int subcount = 0; subcount < subci.IndexedValues.Count; subcount++)
                    {
                        subValues.Add(subci.IndexedValues[subcount]);
                    }
                    if (!mainValues.ContainsKey(subci.Key))
                    {
                        mainValues.Add(subci.Key, subValues);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the values of the list named after mainCB in stored list order, which is insertion
        /// order and not rank, with no duplicate check.
        /// </summary>
        public static void FillIndependentComboBox(ComboBox mainCB, SortedList mainValues)
        {
            mainCB.Items.Clear();
            IDictionaryEnumerator iterator = mainValues.GetEnumerator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                ArrayList subValues = new ArrayList();
                subValues = (ArrayList)iterator.Value;
                if (mainCB.Name == (string)iterator.Key)
                {
                    for (int subcount = 0; subcount < subValues.Count; subcount++)
                    {
                        mainCB.Items.Add(((IndexedValue)subValues[subcount]).value);
                    }
                }

            }

        }
        /// <summary>
        /// Records mainCB's current text in its history; empty text is ignored.
        /// </summary>
        public static void FillIndependentHistory(ComboBox mainCB, SortedList mainValues)
        {
            if (mainCB.Text == "")
                return;

            ArrayList subValues = (ArrayList)mainValues[mainCB.Name];
            // Reselecting an existing value moves it to rank max+1 and shifts the ranks above its
            // old one down. E.g. A0,B1,C2 with A chosen: A becomes 3, then B0, C1, A2. The combo's
            // items come from this list, so subValues is expected to be non-null here.
            if (mainCB.Items.Contains(mainCB.Text))
            {
                for (int subcount = 0; subcount < subValues.Count; subcount++)
                {
                    IndexedValue subIV = (IndexedValue)subValues[subcount];
                    if (subIV.value.Equals(mainCB.Text))
                    {
                        int theIndex = Convert.ToInt32(subIV.index);
                        int maxIndex = GetMaxIndependentIndex(subValues) + 1;
                        subIV.index = maxIndex.ToString();
                        IndependentRenumbering(subValues, theIndex);
                    }
                }
            }
            else
            {
                // A combo without history gets a new list with the text at rank 0. Otherwise the
                // text is appended at max+1, and the list is trimmed and renumbered once it
                // exceeds maxHistoryElements.
                if (subValues == null)
                {
                    subValues = new ArrayList();
                    IndexedValue iv = new IndexedValue();
                    iv.index = "0";
                    iv.value = mainCB.Text;
                    subValues.Add(iv);
                    mainValues.Add(mainCB.Name, subValues);
                }
                else
                {
                    IndexedValue iv = new IndexedValue();
                    int maxIndex = GetMaxIndependentIndex(subValues) + 1;
                    iv.index = maxIndex.ToString();
                    iv.value = mainCB.Text;
                    subValues.Add(iv);
                    if (subValues.Count > maxHistoryElements)
                    {
                        TrimIndependentHistory(subValues);
                        IndependentRenumbering(subValues, 0);
                    }
                    mainValues[mainCB.Name] = subValues;
                }
            }
        }


    }
}
