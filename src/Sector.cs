/*
 * Draws one slice of a circular wheel by overriding the geometry of a 512-pixel square sprite with
 * a triangle fan. Init sets the colour, the picture and the percentage caption, rotates the slice
 * by its offset, builds the arc through Generate, then orients the picture and the caption. Init
 * and Generate both rotate relative to the current transform, so Clear must reset the rotations
 * before a sector is reused. ToggleHighlight darkens the slice and restores it afterwards.
 */
using UnityEngine;


public class Sector : MonoBehaviour
{
    private const int CIRCLE_SIZE = 512;

    [SerializeField] private SpriteRenderer sectorRenderer;
    [SerializeField] private GameObject imageHolder;
    [SerializeField] private SpriteRenderer picRenderer;
    [SerializeField] private TextMesh percentageCaptionText;
    
    
    private Color previousBackgroundColor;
    private bool isHighlighted = false;

    public void HideCaption()
    {
        percentageCaptionText.text = "";
    }

    public void Init(float degree, float offsetDegree, Color color, Sprite image,float probabilityDelta = 0)
    {
        // Positive deltas get a leading "+". Negative ones already carry "-" from ToString, and
        // zero shows no caption.
        percentageCaptionText.text = probabilityDelta==0? "" : (probabilityDelta>0 ? "+" :"")+ probabilityDelta.ToString("0.#") +"%";
        percentageCaptionText.fontSize = probabilityDelta > 0 ? 200 : 120;
        float h, s, v;
        Color.RGBToHSV(color, out h, out s, out v);
        // The caption is a brighter shade of the slice colour, raised by 100/255 in value for
        // gains and 50/255 otherwise.
        percentageCaptionText.color = Color.HSVToRGB(h,s,v+(probabilityDelta>0? 100f : 50f)/255f);
        
        gameObject.SetActive(true);
        picRenderer.sprite = image;
        transform.Rotate(0, 0, -offsetDegree);
        sectorRenderer.color = color;
        // The picture's rotation is reset before the optional 90° turn so that repeated Init calls
        // don't stack turns; wider-than-tall images are stood upright.
        picRenderer.transform.localRotation = Quaternion.identity;

        if (image.bounds.size.x > image.bounds.size.y)
        {
            picRenderer.transform.Rotate(0f, 0f, 90f, Space.World);
        }

        Generate(degree);
        // The angle subtracts the sector's own z rotation and adds 45 - degree/2 - offsetDegree,
        // turning the picture holder toward the middle of the arc.
        imageHolder.transform.Rotate(0,0,-transform.rotation.eulerAngles.z+45-degree/2-offsetDegree);
        // Captions whose world angle falls between 90° and 270° are flipped on both axes so they
        // don't read upside down.
        percentageCaptionText.transform.localScale = percentageCaptionText.transform.rotation.eulerAngles.z> 90 &&
                                                      percentageCaptionText.transform.rotation.eulerAngles.z < 270
            ? new Vector3(-1, -1, 1)
            : new Vector3(1, 1, 1);
    }

    public void Clear()
    {
        transform.rotation = Quaternion.identity;
        gameObject.SetActive(false);
        imageHolder.transform.rotation = Quaternion.identity;
    }

    private void Generate(float degree)
    {
        // Slices narrower than 20° are too small for the picture, so both the picture and the
        // caption are hidden.
        if (degree < 20f)
        {
            picRenderer.enabled = false;
            percentageCaptionText.text = "";
        }
        else
        {
            picRenderer.enabled = true;
        }
        ushort[] triangles;
        Vector2[] vertices;
        
        //основа
        if (degree == 360)
        {
            triangles = new ushort[3 * 2];
            vertices = new Vector2[4];
            
            vertices[0] = new Vector2(0, 0);
            vertices[1] = new Vector2(0, CIRCLE_SIZE);
            vertices[2] = new Vector2(CIRCLE_SIZE, CIRCLE_SIZE);
            vertices[3] = new Vector2(CIRCLE_SIZE, 0);

            triangles[0] = 0;
            triangles[1] = 1;
            triangles[2] = 2;
            triangles[3] = 0;
            triangles[4] = 2;
            triangles[5] = 3;
            
            sectorRenderer.sprite.OverrideGeometry(vertices, triangles);
        }

        else
        {
            // Example: 100° gives 2 full 45° wedges plus a 10° remainder, so 3 triangles and 7
            // vertices.
            int angleCount = (int) (degree / 45);
            float lastAngle = degree % 45;
            int triangleCount = angleCount;
            if (lastAngle != 0)
            {
                triangleCount++;
            }

            triangles = new ushort[3 * triangleCount];
            vertices = new Vector2[triangleCount * 2 + 1];

            // The fan is built counterclockwise from the top-left corner direction, and the
            // partial wedge clockwise from it. Turning the sector clockwise by the full wedges
            // lets all of them join into one arc of degree.
            transform.Rotate(0, 0, -1 * angleCount * 45);
        
            // The centre of the square is the hub that every triangle shares.
            vertices[0] = new Vector2(CIRCLE_SIZE / 2, CIRCLE_SIZE / 2);

            // Each full wedge adds a triangle from the hub to the next two points on the square's
            // border. The walk goes from the top-left corner down the left edge, along the bottom,
            // up the right side and across the top.
            if (angleCount >= 1)
            {
                vertices[1] = new Vector2(0, CIRCLE_SIZE);
                vertices[2] = new Vector2(0, CIRCLE_SIZE / 2);

                triangles[0] = 0;
                triangles[1] = 1;
                triangles[2] = 2;
            }

            if (angleCount >= 2)
            {
                vertices[3] = new Vector2(0, CIRCLE_SIZE / 2);
                vertices[4] = new Vector2(0, 0);

                triangles[3] = 0;
                triangles[4] = 3;
                triangles[5] = 4;
            }

            if (angleCount >= 3)
            {
                vertices[4] = new Vector2(0, 0);
                vertices[5] = new Vector2(CIRCLE_SIZE / 2, 0);

                triangles[6] = 0;
                triangles[7] = 4;
                triangles[8] = 5;
            }

            if (angleCount >= 4)
            {
                vertices[5] = new Vector2(CIRCLE_SIZE / 2, 0);
                vertices[6] = new Vector2(CIRCLE_SIZE, 0);

                triangles[9] = 0;
                triangles[10] = 5;
                triangles[11] = 6;
            }

            if (angleCount >= 5)
            {
                vertices[6] = new Vector2(CIRCLE_SIZE, 0);
                vertices[7] = new Vector2(CIRCLE_SIZE, CIRCLE_SIZE / 2);

                triangles[12] = 0;
                triangles[13] = 6;
                triangles[14] = 7;
            }

            if (angleCount >= 6)
            {
                vertices[7] = new Vector2(CIRCLE_SIZE, CIRCLE_SIZE / 2);
                vertices[8] = new Vector2 (CIRCLE_SIZE, CIRCLE_SIZE);

                triangles[15] = 0;
                triangles[16] = 7;
                triangles[17] = 8;
            }

            if (angleCount >= 7)
            {
                vertices[8] = new Vector2 (CIRCLE_SIZE, CIRCLE_SIZE);
                vertices[9] = new Vector2(CIRCLE_SIZE / 2, CIRCLE_SIZE);

                triangles[18] = 0;
                triangles[19] = 8;
                triangles[20] = 9;
            }

            if (angleCount >= 8)
            {
                vertices[10] = new Vector2(CIRCLE_SIZE/2, CIRCLE_SIZE);
                vertices[11] = new Vector2(0, CIRCLE_SIZE);

                triangles[18] = 0;
                triangles[19] = 10;
                triangles[20] = 11;
            }


            //последняя
            if (lastAngle != 0)
            {
                vertices[vertices.Length - 2] = new Vector2(0, CIRCLE_SIZE);
                // The partial wedge reaches from the top-left corner along the top edge. With a
                // 10° remainder, x = 256 * (1 - tan 35°) ≈ 76.8; a 45° remainder would reach the
                // top middle at x = 256.
                vertices[vertices.Length - 1] =
                    new Vector2(CIRCLE_SIZE / 2 * (1 - Mathf.Tan(Mathf.PI * ((45 - lastAngle) / 180))),
                        CIRCLE_SIZE);

                triangles[triangles.Length - 3] = 0;
                triangles[triangles.Length - 2] = (ushort)(vertices.Length - 2);
                triangles[triangles.Length - 1] = (ushort)(vertices.Length - 1);
            }
            sectorRenderer.sprite.OverrideGeometry(vertices, triangles);
        }
    }

    public void ToggleHighlight(bool isOn)
    {
        // The isHighlighted guard stops a second call from saving the already darkened colour as
        // the colour to restore.
        if (isOn && !isHighlighted)
        {
            isHighlighted = true;
            previousBackgroundColor = sectorRenderer.color;
            float h, s, v;
            Color.RGBToHSV(previousBackgroundColor, out h, out s, out v);
            // Darkens the slice by 10/255 in HSV value, floored at 0.
            sectorRenderer.color = Color.HSVToRGB(h, s, Mathf.Max(0f, v - 10 / 255f));
        }

        if (!isOn && isHighlighted)
        {
            isHighlighted = false;
            sectorRenderer.color = previousBackgroundColor;
        }
    }
}
