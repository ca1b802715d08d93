/*
 * Editor-style helper that sets sprite sorting layers across a target's hierarchy, or hands the
 * target to GameObjectProcessor with the configured layer name, material and sorting order.
 */
using UnityEngine;
using UnityEngine.UI;
using Solvenex;

public class TestSetEntityLayer : MonoBehaviour {
    public GameObject target;
    public string layer_name;
    public int sorting_order = 0;
    public Material material;
	void Start () {
		
	}
	
	void Update () {
		
	}

    public void setEntityLayerForTarget(){
        setEntityLayer(target.transform);
    }
     
    /// <summary>
    /// Walks the hierarchy depth-first. A SpriteRenderer on an object named exactly "shadow" goes
    /// to "Background", and every other SpriteRenderer goes to "Entity".
    /// </summary>
    private void setEntityLayer(Transform t){
        SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
        if(sr!=null){
            if(t.name.Equals("shadow")){
                sr.sortingLayerName = "Background";
            }
            else{
                sr.sortingLayerName = "Entity";
            }
        }
        if(t.childCount == 0){
            return;
        }
        for(int i = 0;i<t.childCount;i++){
            Transform child = t.GetChild(i);
            setEntityLayer(child);
        }
    }

    public void setGameObjectLayerForTarget(){
        GameObjectProcessor.ChangeObjectLayerAddUp(target,layer_name,layer_name,material,sorting_order);
    }
}
