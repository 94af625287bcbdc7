/*
 * Spawns short-lived particle and door effects on board cells in response to battle events, and
 * plays a matching sound effect for each. Start subscribes to the BattleObserver streams and
 * routes each event to one of three spawners. Each spawner instantiates a prefab at the cell, may
 * tween its scale, waits 1.8 seconds and then destroys it. Effect activations arrive as arrays and
 * are mapped from their content label to a particle type. Cell coordinates map to world space with
 * x as x and y as z, at height 0.
 */
using System.Threading.Tasks;
using UnityEngine;
using DG.Tweening;
using UniRx;

/// <summary>
/// パーティクル管理クラス
/// </summary>
public class ParticleManager : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start; the summon and door effects need it to find the door cell and the object
    /// to parent the door to.
    /// </summary>
    private StageManager StageMng;

    /// <summary>
    /// Indexed by the integer value of Type, so the element order must follow the enum, with Summon
    /// at 0 through Broken at 6.
    /// </summary>
    [SerializeField] GameObject[] particles;
    [SerializeField] GameObject particleDoor;

    /// <summary>
    /// Shrink and grow targets for the tweens; the shrink target is 0.001 on each axis, so effects
    /// end nearly invisible just before they are destroyed.
    /// </summary>
    private readonly Vector3 MINIMUM = new Vector3(0.001f, 0.001f, 0.001f);
    private readonly Vector3 MAXIMUM = new Vector3(1, 1, 1);

    /// <summary>
    /// Values double as indices into particles and select the sound in PlaySEWithType.
    /// </summary>
    enum Type
    {
        Summon,   // 召喚
        Attack,   // 攻撃
        Damage,   // ダメージ
        Heal,     // 回復
        PowerUp,  // 強化
        PowerDown,  // 弱体化
        Broken      // 破壊
    }

    void Start()
    {
        StageMng = GameObject.Find("GameManagers").GetComponent<StageManager>();

        // 召喚時
        BattleObserver.OnSummon.Subscribe(t =>
        {
            InstantiateParticleSummon(t.cellPos, t.handCard.isMyCard);
        });

        // 攻撃時
        BattleObserver.OnAttack.Subscribe(piece =>
        {
            InstantiateParticle(piece.cellPos, Type.Attack);
        });

        // ダメージ
        BattleObserver.OnDamage.Subscribe(t =>
        {
            InstantiateParticle(t.pos, Type.Damage);
        });

        // 破壊時
        BattleObserver.OnBroken.Subscribe(t =>
        {
            InstantiateParticle(t.cellPos, Type.Broken);
        });

        // エフェクト発動時
        BattleObserver.OnEffectActivate.Subscribe(contents =>
        {
            OnEffectActivate(contents);
        });

        // ゲーム終了時
        BattleObserver.OnGameOver.Subscribe(t => {

            // 座標に変換
            InstantiateParticle(new Vector2Int(Mathf.RoundToInt(t.obj.transform.position.x), Mathf.RoundToInt(t.obj.transform.position.z)), Type.Broken);
        });
    }

    /// <summary>
    /// おでかけ演出
    /// </summary>
    /// <param name="cellPos"></param>
    /// <param name="isMine"></param>
    /// <returns></returns>
    async Task InstantiateParticleSummon(Vector2Int cellPos, bool isMine)
    {
        // Plays the summon particle at the target cell together with a door effect at the
        // summoning side's door cell, and removes both after 1.8 seconds.
        var piecePos = new Vector3(cellPos.x, 0, cellPos.y);
        var obj = Instantiate(particles[(int)Type.Summon], piecePos, Quaternion.identity);

        var doorPos = StageMng.GetDoorCellPos(isMine);
        var door = Instantiate(particleDoor, new Vector3(doorPos.x, 0, doorPos.y), Quaternion.identity);
        // The door is parented to the object in the door cell, so it follows that object while
        // both exist.
        door.transform.parent = StageMng.GetObjectInCell(doorPos).transform;

        // The timeline is 1.8 seconds long. The summon particle spins 1620 degrees (four and a
        // half turns) around world Y for the whole span. Both objects grow to full scale in the
        // first 0.4 s and shrink to MINIMUM from 1.4 s to 1.8 s.
        DOTween.Sequence()
            .Append(obj.transform.DORotate(new Vector3(0, 1620, 0), 1.8f, RotateMode.WorldAxisAdd).SetEase(Ease.InOutSine))
            .Insert(0f, obj.transform.DOScale(MAXIMUM, .4f).SetEase(Ease.OutExpo))
            .Insert(0f, door.transform.DOScale(MAXIMUM, .4f).SetEase(Ease.OutExpo))
            .Insert(1.4f, obj.transform.DOScale(MINIMUM, .4f).SetEase(Ease.InExpo))
            .Insert(1.4f, door.transform.DOScale(MINIMUM, .4f).SetEase(Ease.InExpo))
            .Play();

        PlaySEWithType(Type.Summon);

        // The delay matches the sequence length, so both objects are destroyed as the shrink
        // finishes. The callers in this class do not await the returned task, so their handlers
        // return at once.
        await Task.Delay(1800);

        Destroy(obj);
        Destroy(door);
    }

    /// <summary>
    /// エフェクト演出
    /// </summary>
    /// <param name="cellPos"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    async Task InstantiateParticle(Vector2Int cellPos, Type type)
    {
        var piecePos = new Vector3(cellPos.x, 0, cellPos.y);
        var obj = Instantiate(particles[(int)type], piecePos, Quaternion.identity);

        // Only the heal effect is tweened. It keeps its prefab scale and shrinks during the last
        // 0.4 s before destruction; the other types appear and vanish at their prefab size.
        if (type == Type.Heal)
        {
            var seq = DOTween.Sequence();
            seq.Insert(1.4f, obj.transform.DOScale(MINIMUM, .4f).SetEase(Ease.InExpo)).Play();
        }

        PlaySEWithType(type);

        await Task.Delay(1800);

        Destroy(obj);
    }

    /// <summary>
    /// エフェクト発動時の演出（おでかけ以外）
    /// </summary>
    /// <param name="doorPos"></param>
    /// <returns></returns>
    async Task InstantiateParticleDoor(Vector2Int doorPos)
    {
        // Shows only the door effect, parented to the object in the given cell, with the same
        // grow, hold and shrink timing as the summon door, and plays the summon sound.
        var door = Instantiate(particleDoor, new Vector3(doorPos.x, 0, doorPos.y), Quaternion.identity);
        door.transform.parent = StageMng.GetObjectInCell(doorPos).transform;

        var seq = DOTween.Sequence();
        seq.Insert(0f, door.transform.DOScale(MAXIMUM, .4f).SetEase(Ease.OutExpo));
        seq.Insert(1.4f, door.transform.DOScale(MINIMUM, .4f).SetEase(Ease.InExpo)).Play();

        PlaySEWithType(Type.Summon);

        await Task.Delay(1800);

        Destroy(door);
    }

    /// <summary>
    /// エフェクト発動時
    /// </summary>
    /// <param name="contents"></param>
    void OnEffectActivate(EffectContent[] contents)
    {
        // Each content spawns its own effect without waiting, so several targets animate at the
        // same time. Null entries are skipped, and labels not listed below produce nothing.
        for (int i = 0; i < contents.Length; i++)
        {
            EffectContent content = contents[i];
            if (content == null)
            {
                continue;
            }
            switch (content.content)
            {
                case "ダメージ":
                    InstantiateParticle(content.targetCellPos, Type.Damage);
                    break;
                case "回復":
                    InstantiateParticle(content.targetCellPos, Type.Heal);
                    break;
                case "攻撃力":
                    // A positive amount picks PowerUp and zero or negative picks PowerDown; for
                    // example, an amount of -1 shows PowerDown. The two cases below use the same
                    // rule.
                    Type particleType_AtkPoint = content.amount > 0 ? Type.PowerUp : Type.PowerDown;
                    InstantiateParticle(content.targetCellPos, particleType_AtkPoint);
                    break;
                case "攻撃可能":
                    Type particleType_AtkRange = content.amount > 0 ? Type.PowerUp : Type.PowerDown;
                    InstantiateParticle(content.targetCellPos, particleType_AtkRange);
                    break;
                case "器":
                    Type particleType_Capacity = content.amount > 0 ? Type.PowerUp : Type.PowerDown;
                    InstantiateParticle(content.targetCellPos, particleType_Capacity);
                    break;
                case "ドロー":
                    // This label shows PowerUp regardless of amount.
                    InstantiateParticle(content.targetCellPos, Type.PowerUp);
                    break;
                case "召喚":
                    // Both of these labels show only the door at the target cell, not a summon
                    // particle.
                    InstantiateParticleDoor(content.targetCellPos);
                    break;
                case "リバーシ":
                    InstantiateParticleDoor(content.targetCellPos);
                    break;
            }
        }
    }

    /// <summary>
    /// PlayParticle_Heal
    /// </summary>
    /// <param name="cellPos"></param>
    public void PlayParticle_Heal(Vector2Int cellPos)
    {
        // Public entry point that shows the heal effect at a cell from outside the event streams.
        InstantiateParticle(cellPos, Type.Heal);
    }

    /// <summary>
    /// タイプに対応したSEを再生する
    /// </summary>
    /// <param name="type"></param>
    private void PlaySEWithType(Type type)
    {
        // Each type maps to a fixed sound index from 10 to 16; the -1 default means no sound is
        // played.
        int se = type switch
        {
            Type.Summon => 10,
            Type.Attack => 11,
            Type.Heal => 12,
            Type.PowerUp => 13,
            Type.PowerDown => 14,
            Type.Damage => 15,
            Type.Broken => 16,
            _ => -1
        };
        if (se != -1)
        {
            AudioManager.audioManager.PlaySE(se);
        }
    }
}
