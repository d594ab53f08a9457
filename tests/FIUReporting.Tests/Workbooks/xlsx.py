# Writes the small .xlsx workbooks that the tests and the README use, with the standard library
# alone: one worksheet per sheet name, text as inline strings, numbers as numbers, and a text
# starting with '=' as a formula whose cached value is the cell it names on the same sheet
# (only plain references such as =F2 are written).
import re, zipfile
from xml.sax.saxutils import escape

def col_index(letters):
    n = 0
    for ch in letters:
        n = n * 26 + ord(ch) - 64
    return n

def col_letters(n):
    s = ""
    while n:
        n, r = divmod(n - 1, 26)
        s = chr(65 + r) + s
    return s

def _cell(ref, value, cells):
    if isinstance(value, (int, float)) and not isinstance(value, bool):
        return '<c r="%s"><v>%s</v></c>' % (ref, value)
    text = str(value)
    if text.startswith("="):
        cached = cells.get(text[1:], "")
        if isinstance(cached, (int, float)):
            return '<c r="%s"><f>%s</f><v>%s</v></c>' % (ref, escape(text[1:]), cached)
        return '<c r="%s" t="str"><f>%s</f><v>%s</v></c>' % (ref, escape(text[1:]), escape(str(cached)))
    return '<c r="%s" t="inlineStr"><is><t xml:space="preserve">%s</t></is></c>' % (ref, escape(text))

def _sheet(cells):
    rows = {}
    for ref, value in cells.items():
        if value is None or value == "":
            continue
        letters, number = re.match(r"([A-Z]+)(\d+)$", ref).groups()
        rows.setdefault(int(number), []).append((col_index(letters), ref, value))
    body = []
    for r in sorted(rows):
        body.append('<row r="%d">%s</row>' % (r, "".join(_cell(ref, v, cells) for _, ref, v in sorted(rows[r]))))
    return ('<?xml version="1.0" encoding="UTF-8" standalone="yes"?>'
            '<worksheet xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main">'
            '<sheetData>%s</sheetData></worksheet>' % "".join(body))

def write(path, sheets):
    """sheets: list of (name, {"A1": value, ...}) in workbook order."""
    ns = "http://schemas.openxmlformats.org/"
    with zipfile.ZipFile(path, "w", zipfile.ZIP_DEFLATED) as z:
        z.writestr("[Content_Types].xml",
            '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>'
            '<Types xmlns="%spackage/2006/content-types">'
            '<Default Extension="rels" ContentType="application/vnd.openxmlformats-package.relationships+xml"/>'
            '<Default Extension="xml" ContentType="application/xml"/>'
            '<Override PartName="/xl/workbook.xml" ContentType="application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml"/>'
            % ns + "".join('<Override PartName="/xl/worksheets/sheet%d.xml" ContentType="application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml"/>' % (i + 1) for i in range(len(sheets)))
            + '</Types>')
        z.writestr("_rels/.rels",
            '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>'
            '<Relationships xmlns="%spackage/2006/relationships">'
            '<Relationship Id="rId1" Type="%sofficeDocument/2006/relationships/officeDocument" Target="xl/workbook.xml"/>'
            '</Relationships>' % (ns, ns))
        z.writestr("xl/workbook.xml",
            '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>'
            '<workbook xmlns="%sspreadsheetml/2006/main" xmlns:r="%sofficeDocument/2006/relationships"><sheets>' % (ns, ns)
            + "".join('<sheet name="%s" sheetId="%d" r:id="rId%d"/>' % (escape(n), i + 1, i + 1) for i, (n, _) in enumerate(sheets))
            + '</sheets></workbook>')
        z.writestr("xl/_rels/workbook.xml.rels",
            '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>'
            '<Relationships xmlns="%spackage/2006/relationships">' % ns
            + "".join('<Relationship Id="rId%d" Type="%sofficeDocument/2006/relationships/worksheet" Target="worksheets/sheet%d.xml"/>' % (i + 1, ns, i + 1) for i in range(len(sheets)))
            + '</Relationships>')
        for i, (_, cells) in enumerate(sheets):
            z.writestr("xl/worksheets/sheet%d.xml" % (i + 1), _sheet(cells))
