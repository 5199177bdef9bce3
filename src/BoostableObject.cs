/*
 * Pickup sprite that carries a Boost prefab. At play time, Awake clones the prefab so that this
 * pickup owns its own Boost. Awake also ref-counts the boost-sign sheets per level in a static
 * dictionary, loading a level's sheet and animation when its first pickup wakes. Start hands the
 * sprite to StartBoost, spawns the sign, and sets the pickup texture, waiting on SpriteSheetMgr's
 * event if the texture is not loaded yet. OnCollect starts the boost's collect. OnDestroy releases
 * the count and destroys the clone unless it is the current boost.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
[RequireComponent(typeof(OTSprite))]
public class BoostableObject : ABBSprite
{
    // static variable for referencing all fx sheets
    private static Dictionary<int, int> fxSheetUsage = new Dictionary<int, int>();

	public GameObject boostGameObject;
    public int level = 0;
    private GameObject boostSign;

    private GameObject boostInstance;
    private int _level = 0;
    private string textureName;

    protected Boost boost;
    protected CollectTrigger _selrorix;

    protected override void Awake()
    {
        // Counting only happens at play time, because this component also awakes in the editor.
        // Two level-1 pickups give a count of 2. Destroying one leaves 1. Destroying the second
        // removes the key and unloads the sheet, then the animation.
        if (Application.isPlaying)
        {
            // static count for referencing all sheets
            if (fxSheetUsage.ContainsKey(level))
                fxSheetUsage[level]++;
            else
            {
                fxSheetUsage.Add(level, 1);

                SpriteSheetMgr.LoadSpriteSheet("FX_BoostSign_" + level);
                SpriteSheetMgr.LoadAnimation("FX_BoostSign_" + level + "_ani");
            }
        }


        // Row and column are derived from the position only when neither has been set.
        if (_row <= 0 && _col <= 0)
        {
            SetRowColFromPosition();
        }

        SpriteSheetMgr.RegisterType(this.GetType());

        boost = boostGameObject.GetComponent<Boost>();
        if (boost != null)
        {
            this.Enabled = true;
            if (Application.isPlaying)
            {
                if (this.registered)
                {
                    gameObject.SetActive(false);
                }

                init = true;
                boostInstance = Instantiate(boostGameObject) as GameObject;
                // From here on, StartBoost and collection act on the clone, not on the prefab's
                // component.
                boost = boostInstance.GetComponent<Boost>();
            }
            else
            {
                sprite.onSpriteReady += onSpriteReady;
            }
        }
    }



    protected override void Start()
    {
        base.Start();
        if (Application.isPlaying)
        {
            if (boost != null)
            {
                boost.StartBoost(sprite);
            }
            else
            {
                // A prefab without a Boost leaves nothing to collect, so the pickup removes
                // itself.
                Destroy(gameObject);
            }
            boostSign = Instantiate(Resources.Load("Prefabs/FX/FX_BoostSign_" + level), transform.position + new Vector3(0, 2, 0), Quaternion.identity) as GameObject;
        }
        // load texture
        if (boost != null)
        {
            if (boost.upgrade == EUpgrades.boostDash && LevelsMgr.activeWorld != null && LevelsMgr.activeWorld.id == "w3")
            {
                textureName = "boostBroom" + "_" + level;
            }
            else
            {
                // The name is the enum value plus the level, for example boostLove_1. A dash boost
                // in world "w3" uses the broom texture instead.
                textureName = boost.upgrade + "_" + level;
                
            }
            sprite.image = SpriteSheetMgr.GetTexture(textureName);
            if (sprite.image == null)
            {
                // The handler is subscribed before the load request, so a texture that arrives
                // during the request is still caught. OnTextureLoaded ignores other names and
                // unsubscribes itself.
                SpriteSheetMgr.EventTextureLoaded += OnTextureLoaded;
                SpriteSheetMgr.LoadTexture(textureName);
            }
        }
    }

    private void OnTextureLoaded(string texName)
    {
        if (textureName == texName)
        {
            sprite.image = SpriteSheetMgr.GetTexture(textureName);
            SpriteSheetMgr.EventTextureLoaded -= OnTextureLoaded;
        }
    }

    protected override void OnDestroy()
    {
        SpriteSheetMgr.EventTextureLoaded -= OnTextureLoaded;

        // A boost that is current keeps running after its pickup is gone.
        if (Boost.CurrentBoost != this.boost && boostInstance != null)
        {
            Destroy(boostInstance);
        }
        if (boostSign != null)
        {
            Destroy(boostSign);
        }

        // static sheet unregistration
        if (fxSheetUsage.ContainsKey(level))
        {
            if (fxSheetUsage[level] == 1)
            {
                fxSheetUsage.Remove(level);
                SpriteSheetMgr.UnloadSpriteSheet("FX_BoostSign_" + level);
            }
            else fxSheetUsage[level]--;
        }
        else
        {
            // A level with no count here, such as one belonging to an object that awoke outside
            // play mode, still has its sheet unloaded.
            SpriteSheetMgr.UnloadSpriteSheet("FX_BoostSign_" + level);
        }

        // The animation of the level is unloaded when no pickup of that level is left.
        if (!fxSheetUsage.ContainsKey(level))
        {
            SpriteSheetMgr.UnloadAnimation("FX_BoostSign_" + level + "_ani");
        }

        base.OnDestroy();
    }

    protected override void CheckSettings()
    {
        base.CheckSettings();
        if (level != _level)
        {
            // Editor-side levels are limited to 0–2, so a level of 5 becomes 2. The texture is
            // read from Resources rather than from SpriteSheetMgr.
            level = Mathf.Clamp(level, 0, 2);
            _level = level;

            string texturePath = "boost/nd/" + boost.upgrade + "_" + level;

            sprite.image = (Texture2D)Resources.Load(texturePath);

            SaveSettings();
        }
    }

    protected override void OnExitView(OTObject owner)
    {
        base.OnExitView(owner);
        if (boostSign != null)
        {
            boostSign.SetActive(false);
        }
    }

    public override void OnCollect()
    {
        // A collect while selrorix is dead, or with no boost, is ignored.
        if (!SelrorixGlobal.KGO.selrorixSprite.isDead() && boost != null)
        {
            boost.StartBoostCollect();
        }
    }
}
