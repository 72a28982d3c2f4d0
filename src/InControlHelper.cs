/*
 * Keeps one InControl manager object alive. EnsureInstance instantiates the InControl prefab from
 * Resources when no instance exists, and that copy's Awake registers itself, while any later copy
 * deactivates and destroys itself.
 */
using UnityEngine;
using InControl;

[RequireComponent(typeof(InControlManager))]
public class InControlHelper: MonoBehaviour
{
    private static InControlHelper instance;

    public static InControlHelper Instance
    {
        get
        {
            EnsureInstance();
            return instance;
        }
    }

    public static void EnsureInstance()
    {
        if (!instance)
        {
            Instantiate(Resources.Load<GameObject>("InControl"));
        }
    }

    public InControlManager InControlManager { get; private set; }

    protected virtual void Awake()
    {
        if (instance)
        {
            gameObject.SetActive(false);
            Destroy(gameObject);
            return;
        }
        instance = this;
        InControlManager = GetComponent<InControlManager>();
    }
}
