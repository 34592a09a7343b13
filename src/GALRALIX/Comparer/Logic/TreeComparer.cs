using System;
using System.Collections.Generic;
using Model.Data;
namespace GALRALIX.Comparer.Logic
{
    using System.Linq;

    // 2 дерева на вход

    /// <summary>Класс обрабатывает два дерева. Обрабатывает,
    /// т.е. выделяет совпадающие ветви.
	/// Изначально берутся директории, одноименные между собой.
	/// Если на первом уровне их не находятся, то директории сравниваются по смысловому значению.
    /// Директории с схожим смыслом считаются одноименными,
	/// если на предыдущем уровне был имеются дирриктори одноименные между собой.
	/// На последующих уровнях дириктории, которые отностся к папкам, других (не Table)
	/// не рассматриваются.
	/// Рассмотрение начинается с начала первого дерева (то, которое левое).
	/// Если же родитель (папка от которой запущен анализ) встречается первый раз,
	/// то все элементы этой папки заносится в результат, в пары с пустым
	/// элементом.</summary>
	public class TreeComparer
	{
		public delegate void ComparedEventHandler();

		public event ComparedEventHandler Compared;

		public delegate void ComparingEventHandler();

		public event ComparingEventHandler Comparing;

		/// <summary>Деревья, которые сравниваются</summary>
		private Model.Data.TreeItem rightRoot_, leftRoot_;

		/// <summary>Создать экзкмпляр объекта</summary>
		/// <param name="rightRoot">Верхний уровень правого дерева</param>
		/// <param name="leftRoot">Верхний уровень левого дерева</param>
		public TreeComparer(Model.Data.TreeItem rightRoot, Model.Data.TreeItem leftRoot)
		{
			rightRoot_ = rightRoot;
			leftRoot_ = leftRoot;
		}

		/// <summary>Начать сравнение</summary>
		public void Do()
		{
			try
			{
				OnComparing();
				comparingResult_.Clear();
				Comparation(rightRoot_, leftRoot_, 0);
			}
			finally
			{
				OnCompared();
			}
		}

		private Lines comparingResult_ = new Lines();

		/// <summary>Результат сравнения</summary>
		public Lines Result
		{
			get
			{
				return comparingResult_;
			}
		}

		/// <summary>Событие: одно дерево сравнивается с другим</summary>
		private void OnComparing()
		{
			if (Comparing != null)
				Comparing();
		}

		/// <summary>Событие: закончилось сравнение двух деревьев</summary>
		private void OnCompared()
		{
			if (Compared != null)
				Compared();
		}

		/// <summary>Сравнит ветви дерева+рекурсия для всех вложенных узлов</summary>
		/// <param name="right">Элемент правого дерева</param>
		/// <param name="left">Элемент левого дерева</param>
		/// <param name="level">Уровень вложенности</param>
		private void Comparation(Model.Data.TreeItem right, Model.Data.TreeItem left, int level)
		{
			// Collects left children already paired under this parent, so each left child is
			// matched at most once. The left pass below uses the same list to find the unmatched
			// ones.
			List<Model.Data.TreeItem> processedNodes = new List<Model.Data.TreeItem>();
			if (right != null)
			{
				// Only containers (IsTree) are descended into. Tables and binaries are leaves for
				// pairing purposes.
				if (IsTree(right.Meaning))
				{
					foreach (Model.Data.TreeItem rightChildNode in right)
					{
						Model.Data.TreeItem leftChildNode = FindChildNodeByName(
							rightChildNode.GetPath().FullBaseName, left, ref processedNodes);
						// Matching by content similarity is tried only for children of the roots.
						// Deeper levels pair strictly by name.
						if (leftChildNode == null && level == 0)
							leftChildNode = FindChildNodeByStructure(rightChildNode, left, processedNodes);
						if (leftChildNode != null)
						{
							processedNodes.Add(leftChildNode);
							AddBoth(rightChildNode, leftChildNode, level);
						}
						else
							AddOnlyRight(rightChildNode, level);
						// Recurses even when no partner is found. With left = null, every
						// descendant of this right node is reported as present on the right only.
						Comparation(rightChildNode, leftChildNode, level + 1);
					}
				}
			}
			// The left pass runs after all right children are handled, so left-only lines for this
			// level always come after the right-side lines in the result.
			if (left != null)
				if (IsTree(left.Meaning))
					foreach (Model.Data.TreeItem itemLeft in left)
						if (!processedNodes.Contains(itemLeft))
						{
							AddOnlyLeft(itemLeft, level);
							Comparation(null, itemLeft, level + 1);
						}
		}

		/// <summary>
		/// Nodes whose children are paired: Tree, Workbook and Worksheet, and the case's own
		/// containers (root, device, folders), which hold their children the same way.
		/// </summary>
		private static bool IsTree(Meaning meaning)
		{
			switch (meaning)
			{
				case Meaning.Tree:
				case Meaning.Workbook:
				case Meaning.Worksheet:
				case Meaning.Root:
				case Meaning.Device:
				case Meaning.Folder:
				case Meaning.Directory:
				case Meaning.CustomFolder:
				case Meaning.FileSystemFolder:
					return true;
			}
			return false;
		}

		/// <summary>Добавить в список найденных ветвей, ... </summary>
		/// <param name="right">Ветви из правого дерева</param>
		/// <param name="left">Ветви из левого дерева</param>
		/// <param name="level">Уровень иерархии</param>
		private void AddBoth(Model.Data.TreeItem right, Model.Data.TreeItem left, int level)
		{
			/*
			 * Обработка случая, если иконка == IconType.None
			 */
			IconType iconTypeLeft =
				((int)(left.Icon) == -1) ?
				IconType.MicrosoftExcel :
				left.Icon;
			Logic.TreeItem itemLeft =
				new TreeItem(
					left.GetPath().FullBaseName,
					(left.SubItemsCount == 0) ? Logic.TreeItem.State.Sheet : Logic.TreeItem.State.Closed,
					(int)iconTypeLeft);
			itemLeft.Tag = left;

			IconType iconTypeRight =
				((int)(right.Icon) == -1) ?
				IconType.MicrosoftExcel :
				right.Icon;
			Logic.TreeItem itemRight =
				new TreeItem(
					right.GetPath().FullBaseName,
					(right.SubItemsCount == 0) ? Logic.TreeItem.State.Sheet : Logic.TreeItem.State.Closed,
					(int)iconTypeRight);
			itemRight.Tag = right;

			TreeLine.Comparing comparing = TreeLine.Comparing.Equal;
			string text = "";

			/* Если ветви содержат двоичные данные */
			if (left.Meaning == Meaning.Binary && right.Meaning == Meaning.Binary)
			{
				Model.Data.Binary left_b = left as Model.Data.Binary;
				Model.Data.Binary right_b = right as Model.Data.Binary;
				System.IO.Stream left_s = System.IO.Stream.Null, right_s = System.IO.Stream.Null;
				try
				{
					left_s = left_b.ToStream();
					right_s = right_b.ToStream();
					// Binaries are marked different only when both sides carry hashes and the MD5
					// values differ. If either side has no hashes, the pair counts as equal.
					if (left_b.Hashes != null && right_b.Hashes != null &&
						left_b.Hashes.MD5 != right_b.Hashes.MD5)
					{
						long p = left_s.Length, p2 = right_s.Length;
						if (p != p2)
							text = string.Format("different size ({0} byte{1})", p - p2, (p - p2 > 1) ? "s" : "");
						else
							text = "different content";
						comparing = TreeLine.Comparing.Different;
					}
				}
				finally
				{
					if (left_s != System.IO.Stream.Null)
						left_s.Close();
					if (right_s != System.IO.Stream.Null)
						right_s.Close();
				}
			}
			/* Если таблицы, то сравнивается их содержимое */
			else if (left.Meaning == Meaning.Table && right.Meaning == Meaning.Table)
			{
				Model.Data.Table left_tab = left as Model.Data.Table;
				Model.Data.Table right_tab = right as Model.Data.Table;
				// Differing row or column counts decide the result without comparing any cells.
				if (left_tab.SubItemsCount != right_tab.SubItemsCount ||
					left_tab.Header.SubItemsCount != right_tab.Header.SubItemsCount)
					comparing = TreeLine.Comparing.Different;
				else
				{
					bool compare = true;
					// The break leaves only the column loop. The compare flag then stops the row
					// loop, so scanning ends at the first unequal cell.
					for (int i = 0; i < left_tab.SubItemsCount && compare != false; i++)
						for (int j = 0; j < left_tab.Header.SubItemsCount; j++)
							if (left_tab.ItemAt(i).ItemAt(j).CompareTo(right_tab.ItemAt(i).ItemAt(j)) != 0)
							{
								compare = false;
								break;
							}
					if (!compare)
						comparing = TreeLine.Comparing.Different;
				}
				// Every table pair is labelled "Grids", whether equal or not.
				text = "Grids";
			}
			TreeLine line = new TreeLine(itemRight, itemLeft, text, level, comparing);
			comparingResult_.Add(line);
		}

		/// <summary>Добавить ветви, отсутствующие во втором дереве</summary>
		/// <param name="left">Ветви из левого дерева</param>
		/// <param name="level">Уровень иерархии</param>
		private void AddOnlyLeft(Model.Data.TreeItem left, int level)
		{
			/*
			 * Обработка случая, если иконка == IconType.None
			 */

			IconType iconTypeLeft =
				((int)(left.Icon) == -1) ?
				Model.Data.IconType.MicrosoftExcel :
				left.Icon;
			Logic.TreeItem itemLeft =
				new TreeItem(
					left.GetPath().FullBaseName,
					(left.SubItemsCount == 0) ? Logic.TreeItem.State.Sheet : Logic.TreeItem.State.Closed,
					(int)iconTypeLeft);
			itemLeft.Tag = left;
			TreeLine line = new TreeLine(
				new NullTreeItem(),
				itemLeft, "", level, TreeLine.Comparing.LeftOne);
			comparingResult_.Add(line);
		}

		/// <summary>Добавить ветви, отсутствующие в первом дереве</summary>
		/// <param name="right">Ветви из правого дерева</param>
		/// <param name="level">Уровень иерархии</param>
		private void AddOnlyRight(Model.Data.TreeItem right, int level)
		{
			/*
			 * Обработка случая, если иконка == IconType.None
			 */
			IconType iconTypeRight =
				((int)(right.Icon) == -1) ?
				Model.Data.IconType.MicrosoftExcel :
				right.Icon;
			Logic.TreeItem itemRight =
				new TreeItem(
					right.GetPath().FullBaseName,
					(right.SubItemsCount == 0) ? Logic.TreeItem.State.Sheet : Logic.TreeItem.State.Closed,
					(int)iconTypeRight);
			itemRight.Tag = right;
			TreeLine line = new TreeLine(itemRight, new NullTreeItem(),
				"", level, TreeLine.Comparing.RightOne);
			comparingResult_.Add(line);
		}

		/// <summary>Поиск дочернего узла по имени</summary>
		/// <param name="name">Искомое имя</param>
		/// <param name="node">Среди дочерних узлов этого узла производится поиск</param>
		/// <param name="processedNodes">Уже пройденные узлы, если встречен такой, то он не возвращается</param>
		private Model.Data.TreeItem FindChildNodeByName(string name, Model.Data.TreeItem node, ref List<Model.Data.TreeItem> processedNodes)
		{
			if (node == null)
				return null;
			foreach (Model.Data.TreeItem childNode in node)
				if (childNode.GetPath().FullBaseName == name && !processedNodes.Contains(childNode))
					return childNode;
			return null;
		}

		/// <summary>Подходящий узел по структуре среди дочерних указанного. Выбор среди уже не совпавших по имени</summary>
		/// <param name="node">Узел</param>
		/// <param name="root">Дерево в котором будет произведен поиск одноименных узлов</param>
		/// <param name="processedNodes">Уже сопоставленные узлы, они не рассматриваются</param>
		private Model.Data.TreeItem FindChildNodeByStructure(Model.Data.TreeItem node, Model.Data.TreeItem root, List<Model.Data.TreeItem> processedNodes)
		{
			if (node == null || root == null)
				return null;

			SortedList<double, Model.Data.TreeItem> result = new SortedList<double, Model.Data.TreeItem>();

			foreach (Model.Data.TreeItem child in root)
				if (!processedNodes.Contains(child))
				{
					int count = CalculateEqualChildNames(node, child);
					double l = 0;
					// The score is the share of the candidate's children whose names match. For
					// example, 3 of 4 gives 0.75. A childless candidate scores 0.
					if (child.SubItemsCount != 0)
						l = (double)count / (double)child.SubItemsCount;
					// Candidates with equal scores collapse to the first one seen, and the highest
					// key wins. A candidate scoring 0 shares no child name and is not paired.
					if (l > 0 && !result.ContainsKey(l))
						result.Add(l, child);
				}

			if (result.Count == 0)
				return null;           // Ничего не нашли

			return result.Values[result.Count - 1];     // Последний элемент содержит наиболее подходящее значение
		}

		/// <summary>Подстчитывает количество совпадающих имен в дочерних списках</summary>
		/// <param name="left">Первый узел в котором сравниваются дочерние имена</param>
		/// <param name="right">Второй узел</param>
		private int CalculateEqualChildNames(Model.Data.TreeItem left, Model.Data.TreeItem right)
		{
			if (left == null || right == null)
				return 0;
			int res = 0;
			List<Model.Data.TreeItem> processedNodes = new List<Model.Data.TreeItem>();
			foreach (Model.Data.TreeItem itemLeft in left)
				foreach (Model.Data.TreeItem itemRight in right)
					if (!processedNodes.Contains(itemRight))
						if (String.Equals(itemLeft.GetPath().FullBaseName, itemRight.GetPath().FullBaseName, StringComparison.CurrentCultureIgnoreCase))
						{
							res++;
							processedNodes.Add(itemRight);
						}
			return res;
		}
	}
}
