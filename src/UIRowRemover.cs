/*
 * Row-remover button that adds nothing and uses UIHardItem's behavior unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRowRemover : UIHardItem
{
}
