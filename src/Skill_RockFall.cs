/*
 * When it initialises, spawns one quake wave carrying the owner's scaled attack. It then drops
 * rocks near the owner at random intervals until duration passes. Candidate spots come from a
 * seeded random sequence and are rejected if they fall inside any stage collider tagged
 * move_collider or wall. Each rock is a HugeAxeTrap prefab given the same damage and team and
 * triggered at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
public class Skill_RockFall : ExtraObjInNet
{
    public float duration;
    public float atk_damage_factor;
    public GameObject rock_prefab;
    public GameObject quakeWave_prefab;
    private float duration_timer;
    private float cast_timer;
    private int atk_damage;
    private bool isOver;
    /// <summary>
    /// Filled once in InitExtraObj, so colliders created later are not checked.
    /// </summary>
    private List<BoxCollider2D> move_collide_list;
    protected override void Start()
    {
        base.Start();
    }
    protected override void InitExtraObj()
    {
        base.InitExtraObj();
        // The first rock falls 0.2 seconds after init.
        cast_timer = 0.2f;
        Creature owner_creature = owner_net.GetComponent<Creature>();
        atk_damage = (int)(owner_creature.propertiesInspector.attack * atk_damage_factor);
        GameObject quakeWave = Instantiate(quakeWave_prefab);
        quakeWave.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
        quakeWave.transform.position = transform.position;
        DamageInfo tmp_info = quakeWave.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
        tmp_info.damage = atk_damage;
        tmp_info.tag = transform.Find("noumenon/damageObject").tag;
        tmp_info.attacker_team_type = team_type;

        BoxCollider2D[] temp_array = ddSystem.stageCtrl.cur_stage.GetComponentsInChildren<BoxCollider2D>();
        move_collide_list = new List<BoxCollider2D>();
        for (int x = 0; x < temp_array.Length; x++)
        {
            if (temp_array[x] != null)
            {
                if (temp_array[x].gameObject.CompareTag("move_collider") || temp_array[x].gameObject.CompareTag("wall"))
                {
                    move_collide_list.Add(temp_array[x]);
                }
            }
        }
    }
    protected override void Update()
    {
        base.Update();
        if (!IsInitOver) { return; }
        if (isOver)
        {
            return;
        }

        duration_timer += Time.deltaTime;
        // The rest of this frame still runs after duration passes, so one last rock can drop on
        // the ending frame.
        if(duration_timer > duration)
        {
            isOver = true;
            destroy_timer = 1.0f;
        }

        cast_timer -= Time.deltaTime;
        if (cast_timer < 0)
        {
            // Reseeding from m_seed and then incrementing it ties each drop's random choices to
            // the seed sequence instead of the global random state.
            Random.InitState(m_seed);
            m_seed++;
            // The next drop comes 0.3 to 1.0 seconds later.
            cast_timer = Random.Range(0.3f, 1.0f);
            Vector3 tmp_pos = owner_net.transform.position;
            // Up to ten tries: x lands 1.5 to 6 units left or right with even odds, and y within
            // ±2. If all ten hit a blocking collider, the rock falls at the owner's own position.
            for (int i=0;i<10;i++)
            {
                Vector3 c_pos = tmp_pos;
                if (Random.Range(0, 10) < 5)
                {
                    c_pos.x += Random.Range(1.5f, 6.0f);
                }
                else {
                    c_pos.x += Random.Range(-6f, -1.5f);
                }
                c_pos.y += Random.Range(-2f, 2f);
                bool is_can_cast = true;
                for (int c_index = 0; c_index < move_collide_list.Count; c_index++)
                {
                    if (move_collide_list[c_index] != null && move_collide_list[c_index].OverlapPoint(c_pos))
                    {
                        is_can_cast = false;
                        break;
                    }
                }
                if (is_can_cast)
                {
                    tmp_pos = c_pos;
                    break;
                }
            }
            OnEventCastRockFall(tmp_pos, getDir());
        }
    }

    private void OnEventCastRockFall(Vector3 pos, int dir)
    {
        pos.y -= 0.01f;
        GameObject rock = Instantiate(rock_prefab);
        rock.transform.position = pos;
        rock.transform.parent = ddSystem.stageCtrl.cur_stage.temp_objs_layer;
        rock.GetComponent<Entity>().changeDir(dir);
        DamageInfo tmp_info = rock.transform.Find("noumenon/damageObject").GetComponent<DamageInfo>();
        tmp_info.damage = atk_damage;
        tmp_info.attacker_team_type = team_type;
        rock.GetComponent<HugeAxeTrap>().triggerTrap();
    }
}
}
