/*
 * Fills fields named ui_X by reflection with the first child under go named X, searched depth
 * first, giving the GameObject itself to GameObject fields and the child's component of the
 * field's type otherwise.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// 扩展的MonoBehaviour，按 ui_ 字段名自动绑定子物体
/// </summary>
public class MonoBehaviourEx : MonoBehaviour
{
    /// <summary>
    /// 把 obj 中名为 ui_X 的字段设置为 go 下名为 X 的子物体（或其组件）
    /// </summary>
    public void AutoSetGoProperty<T>(T obj, GameObject go)
    {
        // Fields come from obj's runtime type, so subclass fields are found; private fields
        // declared in base classes are not returned by this call.
        FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (FieldInfo field in fields)
        {
            if (!field.Name.StartsWith("ui_"))
            {
                continue;
            }
            Transform child = FindChild(go.transform, field.Name.Substring(3));
            if (child == null)
            {
                // With no such child the field keeps its value.
                continue;
            }
            //GameObject直接赋值，其他取组件
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(obj, child.gameObject);
            }
            else
            {
                field.SetValue(obj, child.GetComponent(field.FieldType));
            }
        }
    }

    /// <summary>
    /// 递归查找子物体（包括隐藏的）
    /// </summary>
    Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
