using UnityEngine;

/**
 * 敌方汽车
 * Drives along +x at its own speed. The player knocks it away once, crushes it from above or
 * destroys it at once; a box car takes those hits on its HP first. Tank shells and lasers destroy
 * it. Each car the player destroys, knocks or crushes counts once toward the run's hit counters,
 * by its kind, which the tasks read. It leaves the EnemyManager's list when it goes.
 **/

public class CarEnemyControl : MonoBehaviour
{
    public enum CarKind
    {
        Normal,
        JingChe,        // 警车
        YunChaoChe,     // 运钞车
        DaKaChe,        // 大卡车
        Tank            // 坦克
    }

    public CarKind Kind = CarKind.Normal;

    public float MinSpeedX = 1.0f;
    public float MaxZ = 0.4f;
    public Vector3 Speed = new Vector3(0, 0, 0);

    public int HP = 100;

    public int CoinCountMin = 1;
    public int CoinCountMax = 3;
    public bool IsCoinBeCollected = false;

    public EnemyManager theEnemyManager;
    public GameObject DestroyEffect;

    private bool isHit;
    private Vector3 hitSpeed;
    private bool isPressed;
    private bool isDestroyed;
    private bool isCounted;

    void Update()
    {
        if (isPressed)
        {
            Speed = Vector3.zero;
        }
        else if (!isHit)
        {
            Speed.x = MinSpeedX;
            Speed.y = Speed.z = 0;
        }
        else
        {
            if (hitSpeed.x < 0)
            {
                Speed.x = MinSpeedX * 0.5f;
            }
            else
            {
                Speed.x = hitSpeed.x * MinSpeedX * 1.5f;
            }
            Speed.z = hitSpeed.z * MinSpeedX;
            Speed.y = 0;
        }

        Vector3 curPos = transform.position;
        curPos += Speed * Time.deltaTime;
        curPos.z = Mathf.Min(curPos.z, MaxZ);
        curPos.z = Mathf.Max(curPos.z, -MaxZ);
        transform.position = curPos;
    }

    public void OnHit(Vector3 otherPosition, float force, bool hitByPlayer)
    {
        if (isHit)
        {
            return;
        }
        isHit = true;
        if (hitByPlayer)
        {
            CountHit();
        }

        Vector3 temp = transform.position - otherPosition;
        if (Mathf.Abs(temp.z) < 0.1f)
        {
            if (temp.z < 0)
            {
                temp.z = -0.1f;
            }
            else
            {
                temp.z = 0.1f;
            }
        }
        temp.Normalize();

        hitSpeed = temp * force;
    }

    /// <summary>
    /// A box car loses the HP and is destroyed at 0; true when it took the hit, so the caller does
    /// not knock it too. Any other car is left to the caller.
    /// </summary>
    public bool CheckBoxCarReduceHP(int hp, bool hitByPlayer)
    {
        if (gameObject.tag != "BoxCar")
        {
            return false;
        }
        HP -= hp;
        if (HP <= 0)
        {
            DirectDestroy(hitByPlayer, false);
        }
        return true;
    }

    public void OnUpPress()
    {
        if (isPressed || isDestroyed)
        {
            return;
        }
        isPressed = true;
        CountHit();
        GlobalGameData.ThisTimeJumpPressCar++;
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * 0.3f, transform.localScale.z);
        collider.enabled = false;

        // 压车结束飞行指导，开始坦克指导
        if (GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_FlyPress && GlobalGameData.GuideCarStep == 1)
        {
            GlobalGameData.CurrentCarObject.EndGuide();
            GlobalGameData.GuideCarStep = 2;
            GlobalGameData.CurrentCarObject.ReloadScene(3f);
        }
    }

    public void DirectDestroy(bool hitByPlayer, bool isByBullet)
    {
        if (isDestroyed)
        {
            return;
        }
        isDestroyed = true;
        if (hitByPlayer)
        {
            CountHit();
        }
        if (isByBullet)
        {
            GlobalGameData.ThisTimeTankBulletKill++;
            // 打掉三辆车结束坦克指导
            if (GlobalGameData.IsInGuide && GlobalGameData.CurGamingState == GamingState.Guide_TankShoot && GlobalGameData.ThisTimeTankBulletKill == 3)
            {
                GlobalGameData.CurrentCarObject.EndGuide();
                GlobalGameData.CurrentCarObject.LaterOverGuide();
            }
        }
        if (DestroyEffect != null)
        {
            Instantiate(DestroyEffect, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }

    void CountHit()
    {
        if (isCounted)
        {
            return;
        }
        isCounted = true;
        GlobalGameData.ThisTimeHitCarCount++;
        switch (Kind)
        {
            case CarKind.JingChe:
                GlobalGameData.ThisTimeHitJingCheCount++;
                break;
            case CarKind.YunChaoChe:
                GlobalGameData.ThisTimeHitYunChaoCheCount++;
                break;
            case CarKind.DaKaChe:
                GlobalGameData.ThisTimeHitDaKaCheCount++;
                break;
            case CarKind.Tank:
                GlobalGameData.ThisTimeHitTankCount++;
                break;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        Collider cl = collision.contacts[0].otherCollider;

        if (cl.gameObject.tag == "Bullet")
        {
            TankBulletControl bulletControl = cl.transform.parent.parent.gameObject.GetComponent<TankBulletControl>();
            if (bulletControl != null)
            {
                bulletControl.Explode();
            }
            DirectDestroy(true, true);
        }
        else if (cl.gameObject.tag == "Laser")
        {
            DirectDestroy(true, false);
        }
    }

    void OnDestroy()
    {
        if (theEnemyManager != null && theEnemyManager.EnemyCarList.Contains(gameObject))
        {
            theEnemyManager.EnemyCarList.Remove(gameObject);
        }
    }
}
