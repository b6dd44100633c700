/*
 * Pools effect prefabs loaded from Resources by an identity string. ShowEffect gets an
 * EffectRecyle from ApplyEffect, either a pooled one or a new instance of the cached prefab with
 * the component added. It then sets the effect's scale and position and starts it with InitEffect.
 * The EffectRecyle follows its target each frame and, once its timer reaches the show time, hands
 * itself to Recyle. Recyle resets it, parks it inactive under the manager and pushes it onto the
 * stack for its identity.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一个轻量级的特效播放控制器
/// 
/// 增加了缓存机制；实现原理是一个特效一个类型key，维护一个栈，
/// 如果这个特效播放完成，直接压入栈中；
/// 每次请求特效从对应类型的栈中取
/// </summary>
public class EffectManager : MonoSinglton<EffectManager>
{
    /// <summary>
    /// 特效的资源路径
    /// </summary>
    const string RESOURCES_PATH = "Prefabs/Effect/";

    /// <summary>
    /// 存储预制体
    /// </summary>
    Dictionary<string, GameObject> originalAssets = new Dictionary<string, GameObject>();

    /// <summary>
    /// 特效对象池
    /// </summary>
    Dictionary<string, Stack<EffectRecyle>> effectObjectPool = new Dictionary<string, Stack<EffectRecyle>>();

    /// <summary>
    /// 展示一个特效的方法
    /// </summary>
    /// <param name="effect_identity">特效唯一ID</param>
    /// <param name="parent">父节点的Transform</param>
    /// <param name="localPosition">位置坐标偏移（跟随父节点）</param>
    /// <param name="showTime">特效播放时间（应小于特效本身节点）</param>
    public void ShowEffect(string effect_identity, Transform parent, Vector3 localPosition, float showTime = 1f, bool revert = false)
    {
        var effect = ApplyEffect(effect_identity);
        if (effect == null)
        {
            Debug.LogError("Can't Load Effect By Identity = " + effect_identity);
            return;
        }

        // revert mirrors the effect on z: the scale z is negated from the captured original, and
        // with a parent the offset z is negated as well.
        if (revert)
        {
            effect.transform.localScale = new Vector3(effect.localScale.x, effect.localScale.y,-effect.localScale.z);
            if (parent != null)
            {
                localPosition = new Vector3(localPosition.x, localPosition.y, -localPosition.z);
            }
        }
        else
        {
            // Scale comes from the values captured in Awake, not the current transform, so every
            // use starts from the prefab's scale.
            effect.transform.localScale = effect.localScale;
        }

        // With a parent the effect is not reparented; it copies the parent's world position plus
        // offset each frame, so offset acts in world space.
        if (parent != null)
        {
            effect.SetfollowTrans(parent);
            effect.offset = localPosition;
        }
        else
        {
            // Without a parent the object is detached, so localPosition is a world position.
            effect.transform.SetParent(null);
            effect.transform.localPosition = localPosition;
        }
        // Must run last: it sets the identity Recyle uses as the pool key, resets the timer and
        // activates the object.
        effect.InitEffect(effect_identity, showTime);
    }

    /// <summary>
    /// 申请一个特效对象
    /// </summary>
    private EffectRecyle ApplyEffect(string effect_identity)
    {
        if (effectObjectPool.ContainsKey(effect_identity) && effectObjectPool[effect_identity].Count > 0)
        {
            return effectObjectPool[effect_identity].Pop();
        }
        else
        {
            GameObject prefab = null;
            if (originalAssets.ContainsKey(effect_identity))
            {
                prefab = originalAssets[effect_identity];
            }
            else
            {
                // The result is cached even when null, so a missing prefab is looked up once and
                // later calls get null from the cache.
                prefab = Resources.Load<GameObject>(RESOURCES_PATH + effect_identity);
                originalAssets.Add(effect_identity, prefab);
            }

            if (prefab != null)
            {
                // EffectRecyle.Awake records this instance's rotation and scale, which are the
                // values restored on later uses.
                return GameObject.Instantiate(prefab).AddComponent<EffectRecyle>();
            }
            return null;
        }
    }

    /// <summary>
    /// 将特效对象推入对象池
    /// </summary>
    public void Recyle(EffectRecyle effect)
    {
        // A stack is created the first time an effect of that identity comes back, keyed by the
        // identity set in InitEffect.
        if (!effectObjectPool.ContainsKey(effect.effect_identity))
        {
            var stack = new Stack<EffectRecyle>();
            effectObjectPool.Add(effect.effect_identity, stack);
        }
        // Rotation, scale, parent, active state and follow target are all reset before the push,
        // so a popped instance needs only ShowEffect's setup.
        effect.ResetLocalParams();
        effect.transform.SetParent(transform);
        effect.gameObject.SetActive(false);
        effect.SetfollowTrans(null);
        effect.offset = Vector3.zero;
        effectObjectPool[effect.effect_identity].Push(effect);
    }
}

public class EffectRecyle : MonoBehaviour
{
    /// <summary>
    /// 特效唯一标志（方便自动调取之前的缓存栈）
    /// </summary>
    public string effect_identity { get; private set; }

    public Vector3 localEuler { get; private set; }

    public Vector3 localScale { get; private set; }

    /// <summary>
    /// 持续播放时间
    /// </summary>
    float delay;

    /// <summary>
    /// Public copy of followTrans, set together with it.
    /// </summary>
    public Transform DisplayFollow;

    Transform followTrans;

    /// <summary>
    /// 位置偏差
    /// </summary>
    public Vector3 offset;

    public void SetfollowTrans(Transform trans)
    {
        followTrans = trans;
        DisplayFollow = followTrans;
    }

    private void Awake()
    {
        localEuler = transform.localEulerAngles;
        localScale = transform.localScale;
    }

    /// <summary>
    /// 重置一下特效节点的旋转角以及缩放比
    /// </summary>
    public void ResetLocalParams()
    {
        transform.localEulerAngles = localEuler;
        transform.localScale = localScale;
    }

    /// <summary>
    /// 初始化特效
    /// </summary>
    public void InitEffect(string effect_id, float show_time)
    {
        this.effect_identity = effect_id;
        this.delay = show_time;
        Timer = 0;

        gameObject.SetActive(true);
        m_alive = true;
    }

    //回收特效对象至对象池
    private System.Collections.IEnumerator DelayRecyle()
    {
        yield return new WaitForSeconds(delay);
        EffectManager.Instance.Recyle(this);
    }

    /// <summary>
    /// Seconds since InitEffect, compared with delay in Update.
    /// </summary>
    float Timer = 0;

    /// <summary>
    /// False while pooled, so Update neither moves nor recycles the effect, and Recyle runs once
    /// per use.
    /// </summary>
    bool m_alive = false;
    private void Update()
    {
        if (!m_alive)
            return;

        if (followTrans != null)
        {
            transform.position = followTrans.transform.position + offset;
        }

        Timer = Timer + Time.deltaTime;

        // m_alive is cleared before recycling, so later frames skip this effect until InitEffect
        // starts it again.
        if (Timer >= delay)
        {
            m_alive = false;
            EffectManager.Instance.Recyle(this);
        }
    }
}
