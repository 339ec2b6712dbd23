/*
 * Renders a 128 by 128 pixel texture from draw commands pushed into two int queues. Setup must run
 * first: it builds the screen and clear textures, shows the screen through the SpriteRenderer, and
 * caches 8, 16 and 32 pixel tiles from mainTilemap. Each Update that finds queued commands wipes
 * the clear texture, makes it the screen, then drains both queues in step, one word from each per
 * command. It decodes the top byte of the buffer1 word to draw pixels, font characters or sprites,
 * and calls Apply once. The draw methods share the x, y, xi, yi, ix and ic fields as loop
 * counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GPUDriver : MonoBehaviour {
    public SpriteRenderer renderer;
    public Texture2D mainTilemap, textMap, screen;
    private Texture2D clearTexture;
    private Rect clearRect;
    public float pixelPerUnit; 
    /// <summary>
    /// Tile counts across and up mainTilemap, set in Setup from 8-pixel tiles, so a 64 by 32 map
    /// gives 8 and 4.
    /// </summary>
    public int ghraphicx, ghraphicy, data2;
    private int data1;
    /// <summary>
    /// buffer1 carries the opcode, the position and one id or red byte; buffer2 carries green and
    /// blue, or the direction byte.
    /// </summary>
    public Queue<int> buffer1 = new Queue<int>();
    public Queue<int> buffer2 = new Queue<int>();
    
    /// <summary>
    /// Keyed by tile id as numbered in Setup. Each value is a block's pixels from GetPixels, row by
    /// row from the bottom, which is the order the draw loops walk with ic.
    /// </summary>
    public Dictionary<int, Color[]> cache8 = new Dictionary<int, Color[]>();
    public Dictionary<int, Color[]> cache16 = new Dictionary<int, Color[]>();
    public Dictionary<int, Color[]> cache32 = new Dictionary<int, Color[]>();
    
    private byte instruction;
    private sbyte xb, yb, sdir;
    private byte r, g, b, id;
    private int x, y, xi, yi, ix, ic;

    public void Setup() {
        clearTexture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
        clearRect = new Rect(0, 0, 128, 128);
        screen = new Texture2D(128, 128, TextureFormat.RGBA32, false);
        renderer.sprite = Sprite.Create(screen, new Rect(0, 0, 128, 128), new Vector2(0, 0), pixelPerUnit);
        screen.filterMode = FilterMode.Point;
        screen.Apply();
        
        ghraphicx = mainTilemap.width / 8;
        ghraphicy = mainTilemap.height / 8;
        for(x = 0; x < 128; x++) {
            for(y = 0; y < 128; y++) {
                screen.SetPixel(x, y, Color.black);
            }
        }

        int cont=0;
        // j walks the height as y and i the width as x, so ids count along x first.
        for(int j = 0; j < mainTilemap.height; j+=8) {
            for(int i = 0; i < mainTilemap.width; i+=8) {
                // On a map 8 tiles across, id 10 is column 2 of row 1 and is read from pixel (16,
                // 8), with row 0 at the bottom as GetPixels counts.
                cache8[cont] = mainTilemap.GetPixels(i, j, 8, 8);
                cont ++;
            }
        }

        cont=0;
        for(int j = 0; j < mainTilemap.height; j+=8) {
            for(int i = 0; i < mainTilemap.width; i+=8) {
                // 16x16 blocks start on every 8-pixel step, so neighbouring ids overlap; ids whose
                // block would reach past the right or top edge are left out.
                if(i + 16 <= mainTilemap.width && j + 16 <= mainTilemap.height)
                    cache16[cont] = mainTilemap.GetPixels(i, j, 16, 16);
                cont ++;
            }
        }

        cont=0;
        // Ids are numbered as in the other caches; those whose block would reach past the edge are
        // left out.
        for(int j = 0; j < mainTilemap.height; j+=8) {
            for(int i = 0; i < mainTilemap.width; i+=8) {
                if(i + 32 <= mainTilemap.width && j + 32 <= mainTilemap.height)
                    cache32[cont] = mainTilemap.GetPixels(i, j, 32, 32);
                cont ++;
            }
        }
    }

    void Update() {
        if(mainTilemap != null) {
            if(buffer1.Count > 0 || buffer2.Count > 0) {
                // The screen is replaced with the shared clear texture, wiped before each batch is
                // drawn onto it.
                screen = clearTexture;
                // A fresh Color32 array is all zeros, which is transparent black.
                screen.SetPixels32(new Color32[128 * 128]);
                renderer.sprite = Sprite.Create(screen, clearRect, Vector2.zero, pixelPerUnit);
                screen.filterMode = FilterMode.Point;
                screen.wrapMode = TextureWrapMode.Clamp;
                // Each batch creates a new Sprite; this call frees assets no longer referenced,
                // such as sprites from earlier batches.
                Resources.UnloadUnusedAssets();
            }
            while(buffer1.Count > 0 || buffer2.Count > 0) {
                // A queue that has run dry leaves its last word in data1 or data2, and the next
                // command reuses it.
                if(buffer1.Count > 0) {
                    data1 = buffer1.Dequeue();
                }       
                if(buffer2.Count > 0) {
                    data2 = buffer2.Dequeue();
                } 
                
                // The top byte selects the command; codes above 4 draw nothing.
                instruction = (byte)((data1 >> 24) & ((1 << 8) - 1));

                if(instruction == 0x00) {
                    // The bytes are cast to sbyte, so 0x80 to 0xFF become negative (0xF0 is -16),
                    // which lets a sprite start off the left or bottom edge. For a pixel, data1
                    // 0x000A14FF gives x 10, y 20 and red 255, and data2's top two bytes give
                    // green and blue.
                    xb = (sbyte)((data1 >> 16) & ((1 << 8) - 1));
                    yb = (sbyte)((data1 >> 8) & ((1 << 8) - 1));
                    r = (byte)(data1 & ((1 << 8) - 1));
                    g = (byte)((data2 >> 24) & ((1 << 8) - 1));
                    b = (byte)((data2 >> 16) & ((1 << 8) - 1));
                    DrawPixel(xb, yb, r, g, b);
                }
                else if(instruction == 0x01) {
                    xb = (sbyte)((data1 >> 16) & ((1 << 8) - 1));
                    yb = (sbyte)((data1 >> 8) & ((1 << 8) - 1));
                    id = (byte)(data1 & ((1 << 8) - 1));
                    // Only the sign of data2's low byte is used: a negative value mirrors the
                    // sprite.
                    sdir = (sbyte)(data2 & ((1 << 8) - 1));
                    DrawSprite(xb, yb, id, sdir);     
                }
                else if(instruction == 0x02) {
                    xb = (sbyte)((data1 >> 16) & ((1 << 8) - 1));
                    yb = (sbyte)((data1 >> 8) & ((1 << 8) - 1));
                    id = (byte)(data1 & ((1 << 8) - 1));
                    DrawChar(xb, yb, id);
                }
                else if(instruction == 0x03) {
                    xb = (sbyte)((data1 >> 16) & ((1 << 8) - 1));
                    yb = (sbyte)((data1 >> 8) & ((1 << 8) - 1));
                    id = (byte)(data1 & ((1 << 8) - 1));
                    sdir = (sbyte)(data2 & ((1 << 8) - 1));
                    DrawSprite16(xb, yb, id, sdir); 
                }
                else if(instruction == 0x04) {
                    xb = (sbyte)((data1 >> 16) & ((1 << 8) - 1));
                    yb = (sbyte)((data1 >> 8) & ((1 << 8) - 1));
                    id = (byte)(data1 & ((1 << 8) - 1));
                    sdir = (sbyte)(data2 & ((1 << 8) - 1));
                    DrawSprite32(xb, yb, id, sdir); 
                }   
            }
            screen.Apply();
        }
    }

    public void DrawPixel(int x, int y, uint r, uint g, uint b) {
        // Channels 0 to 255 scale to 0 to 1, and alpha is always 1.
        screen.SetPixel(x, y, new Color((float)r/255, (float)g/255, (float)b/255, 1));
    }

    public void DrawChar(int xp, int yp, int id) {
        // textMap holds 16 glyphs of 8 by 8 per row, so id 65 reads from (8, 32). Every pixel is
        // copied, transparent ones included, with no bounds check.
        xi = (id % 16) * 8;
        yi = (id / 16) * 8;
        for(x=xp; x < (xp+8); x++) {
            for(y=yp; y < (yp+8); y++) {
                screen.SetPixel(x, y, textMap.GetPixel(x - xp + xi, y - yp + yi));
            } 
        }
    }

    public void WriteText(int xp, int yp, string text) {
        int xWrite = xp;
        int yWrite = yp;
        // Each char's code is used as its glyph id.
        foreach(char cha in text) {
            DrawChar(xWrite, yWrite, cha);
            // These narrow marks advance 4 pixels, and every other char advances 7.
            if(cha == '"' || cha == '\'' || cha == ',' || cha == '.' || cha == '[' || cha == ']' || cha == '`' || cha == ':' || cha == ';' || cha == '{' || cha == '|' || cha == '}') {
                xWrite += 4;
            }
            else {
                xWrite += 7;
            }
            // Wrapping returns to column 0, not xp, and moves down a row by lowering y, since y
            // grows upward.
            if(xWrite > 112) {
                xWrite = 0;
                yWrite -= 8;
            }
        }
    }

    public void DrawSprite(int xp, int yp, int id, int dir) {
        xi = (id % ghraphicx) * 8;
        yi = (id / ghraphicy) * 8;
       
        if(dir >= 0) {
            ic = 0;
            ix = 0;
            for(y=yp; y < (yp+8); y++) {
                for(x=xp; x < (xp+8); x++) {
                    // Clear pixels are skipped so the sprite overlays what is already drawn, and
                    // pixels outside 0 to 127 are skipped. ix stays 0 here, so x + ix is x.
                    if(cache8[id][ic] != Color.clear) {
                        if(x <= 127 && x >= 0 && y <= 127 && y >= 0)
                            screen.SetPixel(x + ix, y, cache8[id][ic]);
                    }
                ic++;
                }
            }
        }
        else {
            ic = 0;
            for(y=yp; y < (yp+8); y++) {
                // Mirrored drawing: the offset starts one below the tile width and drops by 2 per
                // column, so column k lands at xp+7-k.
                ix = 7;
                for(x=xp; x < (xp+8); x++) {
                    if(cache8[id][ic] != Color.clear) {
                        if(x <= 127 && x + ix >= 0 && y <= 127 && y >= 0)
                            screen.SetPixel(x + ix, y, cache8[id][ic]);
                    }
                ic++;
                ix -= 2;
                }
            }
        }
    }

    public void DrawSprite16(int xp, int yp, int id, int dir) {
        xi = (id % ghraphicx) * 8;
        yi = (id / ghraphicy) * 8;
       
        if(dir >= 0) {
            ic = 0;
            ix = 0;
            for(y=yp; y < (yp+16); y++) {
                for(x=xp; x < (xp+16); x++) {    
                    // The bounds test and the clear test come in the other order than in
                    // DrawSprite but skip the same pixels. An id that Setup left out of cache16
                    // throws KeyNotFoundException.
                    if(x <= 127 && x >= 0 && y <= 127 && y >= 0) {
                        if(cache16[id][ic] != Color.clear)
                            screen.SetPixel(x + ix, y, cache16[id][ic]);
                    }
                ic++;
                }
            }
        }
        else {
            ic = 0;
            for(y=yp; y < (yp+16); y++) {
                // Mirroring as in DrawSprite at a width of 16: column k lands at xp+15-k.
                ix = 15;
                for(x=xp; x < (xp+16); x++) {
                    if(cache16[id][ic] != Color.clear) {
                        if(x <= 127 && x + ix >= 0 && y <= 127 && y >= 0)
                            screen.SetPixel(x + ix, y, cache16[id][ic]);
                    }
                ic++;
                ix -= 2;
                }
            }
        }
    }

    public void DrawSprite32(int xp, int yp, int id, int dir) {
        xi = (id % ghraphicx) * 8;
        yi = (id / ghraphicy) * 8;
       
        if(dir >= 0) {
            ic = 0;
            ix = 0;
            for(y=yp; y < (yp+32); y++) {
                for(x=xp; x < (xp+32); x++) {
                    // Forward drawing as in DrawSprite. Ids near the map edge are absent from
                    // cache32 and throw KeyNotFoundException.
                    if(cache32[id][ic] != Color.clear) {
                        if(x <= 127 && x >= 0 && y <= 127 && y >= 0)
                            screen.SetPixel(x + ix, y, cache32[id][ic]);
                    }
                ic++;
                }
            }
        }
        else {
            ic = 0;
            for(y=yp; y < (yp+32); y++) {
                // Mirroring at a width of 32: column k lands at xp+31-k.
                ix = 31;
                for(x=xp; x < (xp+32); x++) {
                    if(cache32[id][ic] != Color.clear) {
                        if(x <= 127 && x + ix >= 0 && y <= 127 && y >= 0)
                            screen.SetPixel(x + ix, y, cache32[id][ic]);
                    }
                ic++;
                ix -= 2;
                }
            }
        }
    }
}
